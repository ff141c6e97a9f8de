/*
 * Dialog for selling an evolution item in a chosen quantity. It shows the item name, the gold
 * price beside an icon, and a number input preset to the given count, above sell and close
 * buttons. The Count property reads and writes that input, so callers get the chosen quantity from
 * the alert itself. Destroy releases the input view before the base teardown.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class SaleEvoItemInputAlert: AbstractAlert
	{
		private const int MAX_DIGITS = 2;
		
		private string mEvoItemName;
		private long mPrice;
		private int mCount;
		private UnityTTFBitmapTextField mPrice_txt;
		private MovieClip mIcon_mc;
		private MovieClip mCountInput_mc;
		private InputNumberView mInput_mc;
		
		public SaleEvoItemInputAlert(string evoItemName, long price, int count, Action<IAlert, int> callback): base(callback)
		{
			mEvoItemName = evoItemName;
			mPrice = price;
			mCount = count;
			InitBody();
			Layout();
		}

		public int Count
		{
			get { return mInput_mc.Number; }
			set { mInput_mc.Number = value; }
		}
		
		public override void Destroy()
		{
			// The field is nulled after its Destroy call, so a second Destroy skips it.
			if (mInput_mc != null)
			{
				mInput_mc.Destroy();
				mInput_mc = null;
			}
			base.Destroy();
		}
		
		protected override MovieClip CreateBody()
		{
			MovieClip swf = Linkage("AlertView");
			return swf.getChildByName<MovieClip>("body_mc");
		}
		
		protected override void AlignAssets()
		{
			AlignForDefaultAlert(65.0f, 50.0f);
			float width = mIcon_mc.width + mPrice_txt.text.Length * 32;
			// The price row is centred in the left 65% of the inner width, because the count input
			// sits at a fixed x of 500 to its right. For example, InnerWidth 600 and a row width
			// of 200 give an offset of (390 − 200) / 2 = 95.
			mIcon_mc.x = InnerLeft + (InnerWidth  * 0.65f - width) * 0.5f;
			mIcon_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60;
			mCountInput_mc.x = 500;
			// This centres the input box vertically on the icon row: y = icon.y + (icon height −
			// input height) / 2.
			mCountInput_mc.y = mIcon_mc.y + (mIcon_mc.height - mCountInput_mc.height) * 0.5f;
			mHLine_2_mc.y = mCountInput_mc.y + mCountInput_mc.height + 70;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			string msg = AlertDefinition.EnumToTitle(AlertDefinition.Title.SALE_EVO_ITEM);			
			AddTitle(msg, 53);
			AddMessage(HtmlUtils.CardName(mEvoItemName), 305.0f);
			AddIconAndPrice();
			AddCountInput();
			string msg_1 = AlertDefinition.EnumToLabel(AlertDefinition.Label.SELL);
			string msg_2 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(msg_1, msg_2);
			// 入力コンポーネント設定
			SetUpInputField(mInput_mc, mButtons[1], 1, null);
			// The preset count is written only after SetUpInputField has wired the input.
			mInput_mc.Number = mCount;
		}
		
		private void AddIconAndPrice()
		{
			mIcon_mc = IconFactory.Gold_S(55);
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_GOLD_DARK, 48, TextFieldAlign.LEFT, false, 1.2f);
			mPrice_txt = ReversidText.CreateField(format);
			mPrice_txt.text = mPrice + string.Empty;
			mPrice_txt.x = mIcon_mc.width + 10;
			mPrice_txt.y = 4;
			mIcon_mc.addChild(mPrice_txt);
			mBody_mc.addChild(mIcon_mc);
		}
		
		private void AddCountInput()
		{
			mCountInput_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "CountInputView");
			mBody_mc.addChild(mCountInput_mc);
			// The number view wraps the "input_mc" child of the CountInputView clip, and is also
			// added under that clip.
			mInput_mc = new InputNumberView(AppDisplayObjectContainer.AsMovieClip(mCountInput_mc, "input_mc"), 42, 2);
			mCountInput_mc.addChild(mInput_mc);
		}
	}
}
