/*
 * Confirmation dialog for exchanging reverse coins for an event. It shows the event name through
 * HtmlUtils.EventName, the reverse coin price beside a coin icon, and change and close buttons.
 * The constructor builds these objects before Layout runs, and AlignAssets then positions the
 * price row and the separator below the message.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class ShopItemEventConfirmAlert: AbstractAlert
	{
		private string mEventName;
		private long mReverseCoin;
		private UnityTTFBitmapTextField mReverseCoin_txt;
		private MovieClip mReverseCoin_mc;
		
		public ShopItemEventConfirmAlert(string eventName, long reverseCoin, Action<IAlert, int> callback): base(callback)
		{
			mEventName = eventName;
			mReverseCoin = reverseCoin;
			InitBody();
			Layout();
		}
		
		public override void Destroy()
		{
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
			// The row sits 60 px below the message text. Its width is estimated as the icon width
			// plus 32 px per digit so it can be centred; for example, "300" on a 60 px icon gives
			// 60 + 96 = 156.
			mReverseCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60;
			float width = mReverseCoin_mc.width + mReverseCoin_txt.text.Length * 32;
			mReverseCoin_mc.x = InnerLeft + (InnerWidth - width) * 0.5f;
			// The separator is placed 70 px below the icon's bottom, and the footer is aligned
			// from it.
			mHLine_2_mc.y = mReverseCoin_mc.y + mReverseCoin_mc.height + 70;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			string msg = AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_EVENT);			
			AddTitle(msg, 53);
			AddMessage(HtmlUtils.EventName(mEventName), 305.0f);
			AddReverseCoin();
			string msg_1 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
			string msg_2 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(msg_1, msg_2);
		}
		
		private void AddReverseCoin()
		{
			mReverseCoin_mc = IconFactory.ReverseCoin_S(55);
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_REVERSE_COIN, 48, TextFieldAlign.LEFT, false, 1.2f);
			mReverseCoin_txt = ReversidText.CreateField(format);
			mReverseCoin_txt.text = mReverseCoin + string.Empty;
			// The price text is a child of the icon, 10 px to its right and 4 px down, so it
			// follows the icon's position.
			mReverseCoin_txt.x = mReverseCoin_mc.width + 10;
			mReverseCoin_txt.y = 4;
			mReverseCoin_mc.addChild(mReverseCoin_txt);
			mBody_mc.addChild(mReverseCoin_mc);
		}
	}
}
