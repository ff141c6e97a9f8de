/*
 * Builds the event-coin variant of the premium gacha plate, which uses a different movie clip and
 * shows the player's event coin in the footer and on both draw buttons. The base constructor runs
 * first, and the base class must set up mFooter_mc, mButton_1 and mButton_2 by then, because
 * InitEventCoin draws onto all three. The coin icon, coin name and count all come from the
 * IEventCoin passed in. They are read once at construction and nothing in this class refreshes
 * them.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using System;


namespace EvdeMex.App.ReversiD.Main.Views
{
	public class EventCoinGachaPlateView : PremiumGachaPlateView
	{
		private IEventCoin mCurrentEventCoin;

		public EventCoinGachaPlateView(
			ImmutableGachaModel gacha,
			IEventCoin currentEventCoin,
			Action<int> selectedCallback,
			Action detailCallback ) : base( gacha, selectedCallback, detailCallback )
		{
			mCurrentEventCoin = currentEventCoin;

			InitEventCoin();
		}

		protected override MovieClip CreateAsset()
		{
			// Returns the event-coin layout of the gacha top view in place of the premium one, so
			// the footer and button positions below are in that asset's coordinates.
			return LinkageSWF.CreateMovieClip( LinkageSWF.GACHA,
																				 "GachaTopViewEventCoin" );
		}

		protected override void InitPlate()
		{
			// Footer and detail buttons use the purple/pink number styles. The footer message is
			// drawn in light grey at 100 width.
			InitFooterButtons( NumberStyle.PURPLE100, NumberStyle.PINK100 );
			AddFooterMessage( ColorUtils.HexToColor( 0xF2F2F2 ), 100.0f );
			InitFooterDetailButton();

			CheckTimeToFree( 755, 320 );
			LoadSlideBanners( 985, 570 );
		}

		/// <summary>
		/// Lays out the coin on three targets: a large icon, name and count in the footer, then the
		/// same smaller icon and name layout on each draw button.
		/// </summary>
		private void InitEventCoin()
		{
			AddEventCoinIcon( mFooter_mc, 48, 29, 29 );
			AddEventCoinNameText( mFooter_mc, 500, 78, 37 );

			// Right-aligned, so x = 710 marks where the number ends and larger counts grow to the
			// left.
			var coinDisplay = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS,
																									NumberStyle.PURPLE100,
																									Align.RIGHT,
																									stride: 1.0f );
			// The count is turned to text once here, so a later change to the coin balance is not
			// shown until a new plate is built.
			coinDisplay.String = mCurrentEventCoin.EventCoin.ToString();
			mFooter_mc.addChild( coinDisplay );
			coinDisplay.x = 710;
			coinDisplay.y = 33;
			coinDisplay.Size = 40;

			// Both buttons get the same icon and name offsets, so their assets are expected to
			// share one layout.
			AddEventCoinIcon( mButton_1.Asset, 48, 14, 127 );
			AddEventCoinNameText( mButton_1.Asset, 300, 62, 135 );

			AddEventCoinIcon( mButton_2.Asset, 48, 14, 127 );
			AddEventCoinNameText( mButton_2.Asset, 300, 62, 135 );
		}

		private void AddEventCoinIcon(
			pumpkin.display.DisplayObjectContainer target_mc,
			float size,
			float x, float y )
		{
			// The icon is made at the origin and then moved with x and y, so the position is
			// always relative to target_mc.
			var icon = IconFactory.EventCoin( mCurrentEventCoin.EventCoinId,
																				size, 0, 0 );
			target_mc.addChild( icon );
			icon.x = x;
			icon.y = y;
		}

		private void AddEventCoinNameText(
			pumpkin.display.DisplayObjectContainer target_mc,
			float width,
			float x, float y )
		{
			var format = ReversidText.CreateFormat( ReversidText.FONT_MINCYO,
																							ReversidText.COLOR_PURPLE,
																							30,
																							pumpkin.text.TextFieldAlign.LEFT,
																							false, 1.2f );
			var label = ReversidText.CreateField( format ); 
			target_mc.addChild( label );
			label.x = x;
			label.y = y;
			label.width = width;
			// The text is assigned after the width is set, so the field wraps or clips at the
			// given width rather than the default one.
			label.text = mCurrentEventCoin.CoinName;
		}
	}
}
