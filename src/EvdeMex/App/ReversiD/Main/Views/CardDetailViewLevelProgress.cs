/*
 * Shows a card's experience bar, the experience needed for the next level, and either a "next" or
 * a "max" label. UpdateCard stores the card, sets the bar to its progress and fills the number and
 * label. Progress then takes the card as it was before and updates the bar between the old and new
 * progress. It relies on the card stored by UpdateCard, so UpdateCard must run first.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	internal class CardDetailViewLevelProgress : AppDisplayObjectContainer
	{
		private ImmutableCardModel			mCard;
		private NextLevelProgressBar		mBar_mc;
		private BitmapFontDisplay			mValue_txt;
		private MovieClip                   mNextLabel_mc;
		private MovieClip                   mMaxLabel_mc;

		public CardDetailViewLevelProgress(MovieClip asset) : base(asset)
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void UpdateCard(ImmutableCardModel card, bool isMaxDisplay)
		{
			mCard		= card;
			// Max display forces zero progress and zero experience, which blanks the number, and
			// shows the max label on frame 2.
			Update(isMaxDisplay ? 0 : card.EXPProgress, isMaxDisplay ? 0 : card.NextLevelEXP, isMaxDisplay ? true : card.IsMaxLevel, isMaxDisplay);
		}

		/// <summary>
		/// A null previous card does nothing. At the same level the bar runs from the old progress
		/// to the new one. After a level change it gets the new progress and 0, the same arguments
		/// Update passes.
		/// </summary>
		public void Progress(ImmutableCardModel beforeCard)
		{
			if (beforeCard == null)
				return;
			
			if (mCard.Level == beforeCard.Level)
			{
				mBar_mc.Update(beforeCard.EXPProgress, mCard.EXPProgress);
			}
			else
			{
				mBar_mc.Update(mCard.EXPProgress, 0);
			}
		}

		private void AddChildren()
		{
			AddLabels();
			AddValue();
			AddProgressBar();
		}

		private void Update(float expProgress, long nextLevelEXP, bool isMaxLevel, bool isMaxMode)
		{
			mBar_mc.Update(expProgress, 0);
			// Zero or negative experience shows empty text rather than "0".
			mValue_txt.String	= nextLevelEXP > 0 ? nextLevelEXP.ToString() : string.Empty;
			// Both labels are hidden first, so exactly one of them is shown afterwards.
			mNextLabel_mc.visible	= mMaxLabel_mc.visible = false;
			if (isMaxLevel)
			{
				mMaxLabel_mc.visible = true;
				mMaxLabel_mc.gotoAndStop (isMaxMode ? 2 : 1);
			}
			else
			{
				mNextLabel_mc.visible = true;
			}
		}

		private void AddLabels()
		{
			mNextLabel_mc = AsMovieClip(mAsset_mc, "nextLabel_mc");
			mMaxLabel_mc = AsMovieClip(mAsset_mc, "maxLabel_mc");
			mNextLabel_mc.visible = false;
			mMaxLabel_mc.visible = false;
		}

		private void AddValue()
		{
			// The value text is right-aligned, so x 395 is where the number ends.
			mValue_txt		= AddBitmapText(395, 8);
			mValue_txt.Size	= 32;
		}

		private void AddProgressBar()
		{
			MovieClip mc	= AsMovieClip(mAsset_mc, "bar_mc");
			mBar_mc			= new NextLevelProgressBar(mc);
			mAsset_mc.addChild(mBar_mc);
		}

		private BitmapFontDisplay AddBitmapText(float toX, float toY)
		{
			var text	= BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1.0f);
			mAsset_mc.addChild(text);
			text.x		= toX;
			text.y		= toY;
			return text;
		}
	}
}
