/*
 * Confirmation dialog for exchanging coins for a shop card. It shows the card name, the coin
 * amount beside an icon, and change and close buttons. The shop type picks the icon and the text
 * colour: reverse coin, battle coin, or event coin. The event coin id is used only in the event
 * coin case, to pick that coin's icon.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class ShopItemCardConfirmAlert: AbstractAlert
	{
		private ShopType mShopType;
		private string mCardName;
		private long mCoin;
		private string mEventCoinId;
		private UnityTTFBitmapTextField mCoinCount_txt;
		private MovieClip mCoin_mc;
		
		public ShopItemCardConfirmAlert(ShopType shopType, string cardName, long coin, string eventCoinId, Action<IAlert, int> callback): base(callback)
		{
			mShopType = shopType;
			mCardName = cardName;
			mCoin = coin;
			mEventCoinId = eventCoinId;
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
			// The coin row sits 60 px below the message. It is centred across the full inner
			// width, using an estimated width of the icon plus 32 px per digit.
			mCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60;
			float width = mCoin_mc.width + mCoinCount_txt.text.Length * 32;
			mCoin_mc.x = InnerLeft + (InnerWidth - width) * 0.5f;
			mHLine_2_mc.y = mCoin_mc.y + mCoin_mc.height + 70;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			string msg = AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_CARD);			
			AddTitle(msg, 53);
			AddMessage(HtmlUtils.CardName(mCardName), 305.0f);
			AddCoin();
			string msg_1 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
			string msg_2 = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(msg_1, msg_2);
		}
		
		private void AddCoin()
		{
			Color color = Color.black;
			// Only REVERSE_COIN, BATTLE_COIN and EVENT_COIN create an icon. The lines after the
			// switch read mCoin_mc, so the shop type must be one of these three. The initial black
			// colour is replaced in every handled case.
			switch (mShopType)
			{
			case ShopType.REVERSE_COIN:
				mCoin_mc = IconFactory.ReverseCoin_S(55);
				color = ReversidText.COLOR_REVERSE_COIN;
				break;
			case ShopType.BATTLE_COIN:
				mCoin_mc = IconFactory.BattleCoin_Circle();
				color = ReversidText.COLOR_BATTLE_COIN;
				break;
			case ShopType.EVENT_COIN:
				mCoin_mc = IconFactory.EventCoin(mEventCoinId, 55, 0.0f, 0.0f);
				color = ReversidText.COLOR_EVENT_COIN;
				break;
			}
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 48, TextFieldAlign.LEFT, false, 1.2f);
			mCoinCount_txt = ReversidText.CreateField(format);
			mCoinCount_txt.text = mCoin + string.Empty;
			// The amount sits 10 px right of the icon at y 0. As a child of the icon, it moves
			// with the icon.
			mCoinCount_txt.x = mCoin_mc.width + 10;
			mCoinCount_txt.y = 0;
			mCoin_mc.addChild(mCoinCount_txt);
			mBody_mc.addChild(mCoin_mc);
		}
	}
}
