/*
 * Shows a skill's name with its icon, and to the right a level label right-aligned at mMaxWidth.
 * The level label can carry a max-level denominator. The Style chosen in the constructor sets
 * font, icon and level sizes plus the maximum width. Update rebuilds the name through
 * SkillDisplayFactory, and the level is built only from the callback the factory invokes. That
 * callback is what lets the level be positioned against the name display's height.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class SkillTitleView : AppDisplayObjectContainer
	{
		#region private fields
		
		private Style mStyle;
		private ISkillDef mSkill;
		private int mFontSize;
		private bool mEnabledLevel;
		private bool mEnabledMaxLevel;
		private float mMaxWidth;

		private int mNameIconSize;
		private float mIconSkillNameMargin;
		private int mSkillLevelSize;
		private float mSkillMaxLevelSize;


		private SkillNameDisplay mName_mc;
		private pumpkin.display.DisplayObjectContainer mLevel_mc;
		private pumpkin.display.DisplayObjectContainer mLevelMax_mc;

		#endregion
		#region Life cycle
		
		public SkillTitleView (Style style)
		{
			mStyle = style;
			// These defaults hold for any style the switch does not override.
			mFontSize = 30;
			mEnabledLevel = true;
			mEnabledMaxLevel = true;
			mMaxWidth = 425;
			mNameIconSize = 36;
			mIconSkillNameMargin = 15;
			mSkillLevelSize = 45;
			mSkillMaxLevelSize = 32.5f;

			switch (style) {
			case Style.CARD_DETAIL:
				mFontSize = 42;
				mMaxWidth = 645;
				mSkillLevelSize = 42;
				break;
			case Style.EVOLUTION:
                mFontSize = 39;
                mMaxWidth = 613;
				mSkillLevelSize = 40;
				break;
			case Style.HELPER:
                mFontSize = 35;
                mMaxWidth = 505;
				mSkillLevelSize = 35;
				mSkillMaxLevelSize = 27;
				mIconSkillNameMargin = 3;
				break;
			default:
				break;
			}
		}
		
		public override void Destroy ()
		{
			mSkill = null;
			RemoveSkillName ();
			RemoveSkillLevel ();
			RemoveLevelMax ();
			base.Destroy ();
		}
		
		#endregion
		#region Public API
		public enum Style
		{
			CARD_DETAIL,
			EVOLUTION,
			HELPER
		}
		
		public void Update (ISkillDef skill, bool isMaxDisplayMode = false)
		{
			mSkill = skill;
			switch (mStyle) {
			case Style.HELPER:
				// HELPER hides the denominator when the skill is null or already at max level.
				// Other styles always show it.
				mEnabledMaxLevel = mSkill != null && !mSkill.IsMaxLevel;
				break;
			default:
				break;
			}
			UpdateName (isMaxDisplayMode);
		}

		private void UpdateName (bool isMaxDisplayMode)
		{
			// The name and level are both cleared before rebuilding, so a null skill leaves the
			// view empty.
			RemoveSkillName ();
			RemoveSkillLevel ();

			if (mSkill == null) {
				return;
			}

			mName_mc = SkillDisplayFactory.CreateSkillNameAndIcon (mSkill.Id, mFontSize, mNameIconSize, mIconSkillNameMargin, 
				(SkillNameDisplay target) => {
					// The level is added only while a name display is present, so a callback
					// arriving after the name was removed adds nothing.
					if (mName_mc != null) {
						UpdateLevel (isMaxDisplayMode);
					}
				});
			mName_mc.y = 18;
			addChild (mName_mc);
		}

		private void UpdateLevel (bool isMaxDisplayMode)
		{
			RemoveSkillLevel ();
			if (mSkill == null) {
				return;
			}
			if (mEnabledLevel) {
				// In max-display mode the numerator shows MaxLevel instead of the current Level.
				mLevel_mc = SkillDisplayFactory.CreateSkillLv (mSkill.Id, isMaxDisplayMode ? mSkill.MaxLevel : mSkill.Level, mSkill.MaxLevel, mSkillLevelSize, isMaxDisplayMode);
				addChild (mLevel_mc);
				if (mEnabledMaxLevel) {
					mLevelMax_mc = SkillDisplayFactory.CreateSkillLvDenominator (mSkill.Id, mSkill.MaxLevel, mSkillMaxLevelSize);
					// The denominator sits one level-size gap after the level text. Its vertical
					// offset centres the size difference: defaults 45 and 32.5 give y = 6.25.
					mLevelMax_mc.x = mLevel_mc.width + mSkillLevelSize;
					mLevelMax_mc.y = (mSkillLevelSize - mSkillMaxLevelSize) * 0.5f;
					mLevel_mc.addChild (mLevelMax_mc);
				}
				// Right-aligned to the maximum width, so with the default 425 the label ends at x
				// = 425.
				mLevel_mc.x = mMaxWidth - mLevel_mc.width;
				// When the name height is 0, the level keeps y = 0. Otherwise it sits at 54
				// percent of the height difference.
				if (mName_mc.height != 0) {
					mLevel_mc.y = (mName_mc.height - mLevel_mc.height) * 0.54f;
				}
			}
		}

		private void RemoveSkillName ()
		{
			if (mName_mc != null) {
				mName_mc.Destroy ();
				removeChild (mName_mc);
				mName_mc = null;
			}
		}

		private void RemoveSkillLevel ()
		{
			if (mLevel_mc != null) {
				// The denominator is a child of mLevel_mc, so removing the level takes it off the
				// display as well.
				removeChild (mLevel_mc);
				mLevel_mc = null;
			}
		}

		private void RemoveLevelMax ()
		{
			if (mLevelMax_mc != null) {
				removeChild (mLevelMax_mc);
				mLevelMax_mc = null;
			}
		}

        #endregion
    }
}
