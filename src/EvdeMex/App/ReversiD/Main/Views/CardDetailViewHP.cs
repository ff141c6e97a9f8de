/*
 * Shows a card's HP and bonus HP as two right-aligned bitmap-font numbers on the given asset.
 * UpdateCard stores the card and its special info and picks either current or maximum values.
 * Update then sets the HP text, sets or removes the bonus text, and lays the HP number out to the
 * left of the bonus. A number display is rebuilt only when its colour style changes; otherwise
 * only its string is replaced. Destroy detaches and destroys both displays.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardDetailViewHP : AppDisplayObjectContainer
	{
		private ImmutableCardModel					mCard;
		private CardSpecialInfo						mSpecialInfo;

		private BitmapFontDisplay					mHP_mc;
		private BitmapFontDisplay					mHPPlus_mc;

		public CardDetailViewHP(MovieClip asset) : base(asset)
		{
		}

		public override void Destroy()
		{
			RemoveHP();
			RemoveHPPlus();
			base.Destroy();
		}

		/// <summary>
		/// With isMaxDisplay the card's MaxHP and MaxHPPlus are shown in the max-mode styles,
		/// otherwise the current HP and HPPlus. A null specialInfo gives the white HP style.
		/// </summary>
		public void UpdateCard(ImmutableCardModel card, CardSpecialInfo specialInfo, bool isMaxDisplay)
		{
			mCard		= card;
			mSpecialInfo = specialInfo;
			if (isMaxDisplay)
			{
				Update(mCard.MaxHP, mCard.MaxHPPlus, isMaxDisplay);
			}
			else
			{
				Update(card.HP, card.HPPlus, isMaxDisplay);
			}
		}

		/// <summary>
		/// The subtraction treats x as each right-aligned text's right edge. With a bonus at x 0
		/// and 80 wide, HP's right edge lands at -90, ending 10 units before the bonus starts.
		/// Without a bonus, HP sits at 0.
		/// </summary>
		protected override void Layout()
		{
			int margin	= 10;	// HPとプラスHPの間隔
			if (mHPPlus_mc != null)
				mHP_mc.x	= mHPPlus_mc.x - mHPPlus_mc.width - margin;
			else
				mHP_mc.x	= 0;
		}

		/// <summary>
		/// Layout must run last, because it reads the widths of the texts that were just set.
		/// </summary>
		private void Update(int hp, int plus, bool isMaxMode)
		{
			SetHPText(hp, isMaxMode);
			SetHPPlusText(plus, isMaxMode);
			Layout();
		}

		private void SetHPText(int hp, bool isMaxMode)
		{
			// Cyan marks an HP element correction from the special info. Max mode overrides it
			// with pink.
			NumberStyle style	= mSpecialInfo != null && mSpecialInfo.HasHPElementCorrection ? NumberStyle.CYAN : NumberStyle.WHITE;
			if (isMaxMode)
			{
				style			= NumberStyle.PURE_PINK100;
			}

			// A style change is handled by destroying the old display and creating a new one at
			// size 48, rather than restyling the existing one.
			if (mHP_mc == null || style != mHP_mc.Style)
			{
				RemoveHP();
				mHP_mc		= AddBitmapText(0, 0, style, 48);
			}
			mHP_mc.String	= hp.ToString();
		}

		private void RemoveHP()
		{
			if (mHP_mc != null)
			{
				mAsset_mc.removeChild(mHP_mc);
				mHP_mc.Destroy();
				mHP_mc		= null;
			}
		}

		private void SetHPPlusText(int plus, bool isMaxMode)
		{
			// A zero bonus removes the bonus text, so Layout then puts HP at x 0.
			if (plus == 0)
			{
				RemoveHPPlus();
				return;
			}

			NumberStyle style	= isMaxMode ? NumberStyle.NUMBER_SHADOW_PINK100 : NumberStyle.PURE_YELLOW100;
			if (mHPPlus_mc == null || style != mHPPlus_mc.Style)
			{
				RemoveHPPlus();
				// The bonus is drawn smaller than HP (40 against 48) and 5 units lower.
				mHPPlus_mc		= AddBitmapText(0, 5, style, 40);
			}
			mHPPlus_mc.String	= string.Format("(+{0})", plus);
		}

		private void RemoveHPPlus()
		{
			if (mHPPlus_mc != null)
			{
				mAsset_mc.removeChild(mHPPlus_mc);
				mHPPlus_mc.Destroy();
				mHPPlus_mc	= null;
			}
		}

		/// <summary>
		/// Adds the text to mAsset_mc, so it must be removed from there before it is destroyed, as
		/// RemoveHP and RemoveHPPlus do.
		/// </summary>
		private BitmapFontDisplay AddBitmapText(float toX, float toY, NumberStyle style, int size)
		{
			var text	= BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1.0f);
			text.Size	= size;
			mAsset_mc.addChild(text);
			text.x		= toX;
			text.y		= toY;
			return text;
		}
	}
}
