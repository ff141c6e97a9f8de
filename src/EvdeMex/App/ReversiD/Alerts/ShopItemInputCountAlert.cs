/*
 * Dialog for exchanging coins for a shop item in a chosen quantity. The caller supplies the title
 * and the item name. The coin amount is shown beside an icon, and a number input is preset to the
 * given count, with change and close buttons below. An empty event coin id means reverse coin;
 * otherwise, that event coin's icon and colour are used. Callers read the chosen quantity through
 * Count, which reads the input view directly, and Destroy releases that view before the base
 * teardown.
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
	public class ShopItemInputCountAlert: AbstractAlert
	{
		private const int MAX_DIGITS = 2;
		
		private string mTitle;
		private string mShopItemName;
		private long mCoin;
		private string mEventCoinId;
		private int mCount;
		private UnityTTFBitmapTextField mCoin_txt;
		private MovieClip mCoin_mc;
		private MovieClip mCountInput_mc;
		private InputNumberView mInput_mc;
		
		public ShopItemInputCountAlert(string title, string itemName, long coin, int count, string eventCoinId, Action<IAlert, int> callback): base(callback)
		{
			mTitle = title;
			mShopItemName = itemName;
			mCoin = coin;
			mCount = count;
			mEventCoinId = eventCoinId;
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
			if (mInput_mc != null)
			{
				mInput_mc.Destroy();
				// Nulling the field makes a repeated Destroy skip the input view.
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
			float width = mCoin_mc.width + mCoin_txt.text.Length * 32;
			// The coin row is centred in the left 65% of the inner width, leaving room for the
			// input fixed at x 500. For example, InnerWidth 700 and "50" on a 60 px icon (width
			// 124) give an offset of (455 − 124) / 2 = 165.5.
			mCoin_mc.x = InnerLeft + (InnerWidth  * 0.65f - width) * 0.5f;
			mCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60;
			mCountInput_mc.x = 500;
			// The input box is centred vertically on the coin row.
			mCountInput_mc.y = mCoin_mc.y + (mCoin_mc.height - mCountInput_mc.height) * 0.5f;
			mHLine_2_mc.y = mCountInput_mc.y + mCountInput_mc.height + 70;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			AddTitle(mTitle, 53);
			AddMessage(HtmlUtils.CardName(mShopItemName), 305.0f);
			AddCoin();
			AddCountInput();
			string msg_1 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
			string msg_2 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(msg_1, msg_2);
			// 入力コンポーネント設定
			SetUpInputField(mInput_mc, mButtons[1], 1, null);
			// The preset count is applied after the input has been wired.
			mInput_mc.Number = mCount;
		}
		
		private void AddCoin()
		{
			Color color = Color.black;
			// A null or empty id selects the reverse coin icon and colour. Any other id is passed
			// to IconFactory.EventCoin to get that event's icon.
			if (string.IsNullOrEmpty(mEventCoinId))
			{
				mCoin_mc = IconFactory.ReverseCoin_S(55);
				color = ReversidText.COLOR_REVERSE_COIN;
			}
			else
			{
				mCoin_mc = IconFactory.EventCoin(mEventCoinId, 55, 0.0f, 0.0f);
				color = ReversidText.COLOR_EVENT_COIN;
			}
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 48, TextFieldAlign.LEFT, false, 1.2f);
			mCoin_txt = ReversidText.CreateField(format);
			mCoin_txt.text = mCoin + string.Empty;
			mCoin_txt.x = mCoin_mc.width + 10;
			mCoin_txt.y = 4;
			mCoin_mc.addChild(mCoin_txt);
			mBody_mc.addChild(mCoin_mc);
		}
		
		private void AddCountInput()
		{
			mCountInput_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "CountInputView");
			mBody_mc.addChild(mCountInput_mc);
			mInput_mc = new InputNumberView(AppDisplayObjectContainer.AsMovieClip(mCountInput_mc, "input_mc"), 42, 2);
			// This shifts the editable field down within the input view, before the view is
			// attached to the CountInputView clip.
			mInput_mc.InputField.y = 9;
			mCountInput_mc.addChild(mInput_mc);
		}
	}
}
