/*
 * Confirmation dialog for selling a card. It shows the card name inside the sale message, then a
 * gold row and a reverse coin row, each made of an icon with its amount beside it, and then sell
 * and suspend buttons. The constructor stores the values, builds every display object in InitBody,
 * and then calls Layout. AlignAssets positions the rows from the message's text height, so it
 * depends on the objects that InitBody creates.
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
	public class SaleCardConfirmAlert: AbstractAlert
	{
		private string mCardName;
		private long mGold;
		private long mReverseCoin;
		private UnityTTFBitmapTextField mGoldCount_txt;
		private UnityTTFBitmapTextField mReverseCoinCount_txt;
		private MovieClip mGold_mc;
		private MovieClip mReverseCoin_mc;
		
		public SaleCardConfirmAlert(string cardName, long gold, long reverseCoin, Action<IAlert, int> callback): base(callback)
		{
			mCardName = cardName;
			mGold = gold;
			mReverseCoin = reverseCoin;
			InitBody(cardName);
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
			mGold_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 70;
			// The row width is estimated as the icon width plus 32 px per character of the amount
			// text, and the row is then centred in the inner area. For example, with a 60 px icon
			// and "1500", the width is 60 + 4 × 32 = 188 and x = InnerLeft + (InnerWidth − 188) /
			// 2.
			float width = mGold_mc.width + mGoldCount_txt.text.Length * 32;
			mGold_mc.x = InnerLeft + (InnerWidth - width) * 0.5f;
			// This row's offset is 140 from the message bottom, against 70 for the gold row. The
			// spacing between the two rows is therefore fixed and does not depend on the icon
			// heights.
			mReverseCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 140;
			width = mReverseCoin_mc.width + mReverseCoinCount_txt.text.Length * 32;
			mReverseCoin_mc.x = InnerLeft + (InnerWidth - width) * 0.5f;
			// The separator is placed 70 px below the lower row's bottom, and AlignFooter places
			// the footer from that separator.
			mHLine_2_mc.y = mReverseCoin_mc.y + mReverseCoin_mc.height + 70;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody(string cardName)
		{
			InitLines();
			string msg = AlertDefinition.EnumToTitle(AlertDefinition.Title.SELL_CONFIRM);			
			AddTitle(msg, 53);
			msg = string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.SALE_FROM_CARD_BOX), HtmlUtils.CardName(mCardName));
			AddMessage(msg, 305.0f);
			AddSaleCardConfirmGold();
			AddSaleCardConfirmReverseCoin();
			msg = AlertDefinition.EnumToLabel(AlertDefinition.Label.SELL);
			string msg_2 = AlertDefinition.EnumToLabel(AlertDefinition.Label.SUSPEND);
			Add2ColumnButtons(msg, msg_2);
		}
		
		private void AddSaleCardConfirmGold()
		{
			mGold_mc = IconFactory.Gold_S(58);
			// The amount text is a child of the icon, so it moves when AlignAssets later sets the
			// icon's x and y.
			mGoldCount_txt = CreateText(mGold_mc, ReversidText.COLOR_GOLD_DARK, mGold + string.Empty, 10, 0);
			mGold_mc.addChild(mGoldCount_txt);
			mBody_mc.addChild(mGold_mc);
		}
		
		private void AddSaleCardConfirmReverseCoin()
		{
			mReverseCoin_mc = IconFactory.ReverseCoin_S(55);
			mReverseCoinCount_txt = CreateText(mReverseCoin_mc, ReversidText.COLOR_REVERSE_COIN, mReverseCoin + string.Empty, 10, 0);
			mReverseCoin_mc.addChild(mReverseCoinCount_txt);
			mBody_mc.addChild(mReverseCoin_mc);
		}
		
		/// <summary>
		/// mc.width is read before the caller adds the text as a child. The x offset is therefore
		/// measured from the bare icon's width, plus positionX.
		/// </summary>
		private UnityTTFBitmapTextField CreateText(MovieClip mc, Color color, string text, float positionX, float positionY)
		{
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 48, TextFieldAlign.LEFT, false, 1.2f);
			UnityTTFBitmapTextField txt = ReversidText.CreateField(format);
			txt.text = text;
			txt.x = mc.width + positionX;
			txt.y = positionY;
			return txt;
		}
	}
}
