/*
 * Shows a card's level as a large current-level number beside a "/max" text. Once the level
 * reaches the maximum, the current number is swapped for a max-level icon. The texts and icon are
 * created once in the constructor. UpdateCard chooses the current or maximum level and refreshes
 * them.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardDetailViewLevel : AppDisplayObjectContainer
	{
		public const string				DELIMITER = "/";
		private MovieClip				mMaxLevelIcon_mc;
		private BitmapFontDisplay		mMaxLevel_txt;
		private BitmapFontDisplay		mCurrentLevel_txt;

		public CardDetailViewLevel(MovieClip asset) : base(asset)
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
			// In max display the current level equals MaxLevel, so the icon shows on frame 2 and
			// the current number is hidden.
			Update(isMaxDisplay ? card.MaxLevel : card.Level, card.MaxLevel, isMaxDisplay);
		}

		private void AddChildren()
		{
			mMaxLevelIcon_mc	= AsMovieClip(mAsset_mc, "maxLevel_mc");
			AddMaxLevelText();
			AddCurrentLevelText();
		}

		private void Update(int currentLevel, int maxLevel, bool isMaxMode)
		{
			mMaxLevel_txt.String		= DELIMITER + maxLevel;
			// The icon and the current-level text are exclusive. At level 30 of 30 the view shows
			// "/30" with the icon; at 12 of 30 it shows "12" and "/30".
			mMaxLevelIcon_mc.visible	= currentLevel >= maxLevel;
			mMaxLevelIcon_mc.gotoAndStop(isMaxMode ? 2 : 1);

			mCurrentLevel_txt.visible	= maxLevel > currentLevel;
			if (maxLevel > currentLevel)
				mCurrentLevel_txt.String	= currentLevel.ToString();
		}

		private void AddMaxLevelText()
		{
			mMaxLevel_txt				= BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT, 1.0f);
			mMaxLevel_txt.Size			= 32;
			mMaxLevel_txt.x				= 90;
			mMaxLevel_txt.y				= 12;
			mAsset_mc.addChild(mMaxLevel_txt);
		}

		private void AddCurrentLevelText()
		{
			mCurrentLevel_txt			= BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1.0f);
			mCurrentLevel_txt.Size		= 48;
			// The current level is right-aligned 5 units left of the left-aligned max text, so the
			// two read together as "12/30".
			mCurrentLevel_txt.x			= mMaxLevel_txt.x - 5;
			mCurrentLevel_txt.y			= 2;
			mAsset_mc.addChild(mCurrentLevel_txt);
		}
	}
}
