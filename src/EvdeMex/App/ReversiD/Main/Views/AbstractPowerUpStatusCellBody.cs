/*
 * Provides the body of a card power-up status cell. A subclass sets the asset and calls
 * AddChildren, which builds the number displays, looks up the max-level, next-level and
 * next-level-EXP clips, and creates the progress bar; the subclass supplies the thumbnail through
 * AddCardThumbnail. Update then fills every display from a card and its values after the power-up,
 * and shows exactly one of the three level clips. Destroy and Update use the fields without null
 * checks, so both need AddChildren to have run.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using System;
using UnityEngine;
using DisplayObject = pumpkin.display.DisplayObject;
using Linkage = pumpkin.swf.Linkage;
using MovieClip = pumpkin.display.MovieClip;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractPowerUpStatusCellBody : AbstractCell
    {

        /// <summary>獲得経験値テキスト</summary>
        protected BitmapFontDisplay mObtainExp_txt;

        /// <summary>
        /// 解放可能経験値解放
        /// アセット:resultwindow_card.swf/nextLevelEXP_mc
        /// </summary>
        protected MovieClip mNextLevelExp_mc;

        /// <summary>
        /// 次のレベルまで必要な経験値
        /// SWFアセット:resultwindow_card.swf/nextLevelEXP_mc/MAIN_Numbers160b_brown_noTwin
        /// </summary>
        protected BitmapFontDisplay mNextLevelExp_txt;

        /// <summary>
        /// 解放可能レベル解放
        /// アセット:resultwindow_card.swf/nextLevel_mc
        /// </summary>
        protected MovieClip mNextLevel_mc;

        /// <summary>
        /// 次のカードのレベル
        /// SWFアセット:resultwindow_card.swf/nextLevel_mc/MAIN_Numbers160b_red_noTwin
        /// </summary>
        protected BitmapFontDisplay mNextLevel_txt;

        /// <summary>
        /// 最大レベル解放
        /// アセット:resultwindow_card.swf/maxLevel_mc
        /// </summary>
        protected MovieClip mMaxLevel_mc;

        /// <summary>必要ゴールド</summary>
        protected BitmapFontDisplay mRequiredGold_txt;

        /// <summary>スキル発動率</summary>
        protected BitmapFontDisplay mSkillLvUp_txt;
        /// <summary>
        /// Combo skill activation rate, formatted the same way as mSkillLvUp_txt.
        /// </summary>
        protected BitmapFontDisplay mComboSkillLvUp_txt;

        /// <summary>
        /// Assigned only by the subclass in AddCardThumbnail; Update, SetVisibleThumb, ReloadThumb
        /// and Destroy all dereference it.
        /// </summary>
        protected CardThumbnail mThumb_mc;

        /// <summary>
        /// 解放可能レベル表示
        /// アセット:resultwindow_card.swf/progressBar_mc
        /// </summary>
        protected NextLevelProgressBar mProgressBar_mc;

        /// <summary>
        /// HP増加数
        /// </summary>
        protected BitmapFontDisplay mHPPlus_txt;

        /// <summary>
        /// ATK増加数
        /// </summary>
        protected BitmapFontDisplay mATKPlus_txt;

        /// <summary>
        /// No callback is stored, and every display field stays null until AddChildren runs.
        /// </summary>
        protected AbstractPowerUpStatusCellBody() : base() { }

        /// <summary>
        /// The clips looked up from the asset (next level, next-level EXP, max level) are not
        /// destroyed here; only the created displays are.
        /// </summary>
        public override void Destroy()
        {
            mObtainExp_txt.Destroy();
            mNextLevelExp_txt.Destroy();
            mNextLevel_txt.Destroy();
            mRequiredGold_txt.Destroy();
            mSkillLvUp_txt.Destroy();
            mComboSkillLvUp_txt.Destroy();
            mThumb_mc.Destroy();
            mProgressBar_mc.Destroy();

            mHPPlus_txt.Destroy();
            mATKPlus_txt.Destroy();

            base.Destroy();
        }

        /// <summary>
        /// The card supplies the current values, and the "After" parameters give the state after
        /// the power-up. The progress bar receives both, so it can show the change from the card's
        /// current EXPProgress.
        /// </summary>
        public void Update(ImmutableCardModel card, long needGold, long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus)
        {
            mThumb_mc.Update(card, CardSort.GETTIME);
            // The "0;-0" format prints a whole number without grouping, with a minus sign for
            // negatives.
            mObtainExp_txt.String = obtainEXP.ToString("0;-0");
            mRequiredGold_txt.String = needGold + string.Empty;
            mNextLevelExp_txt.String = nextLevelEXPAfter + string.Empty;

            // 経験値
            mProgressBar_mc.Update(card.EXPProgress, expProgressAfter);

            // 発動率+1
            if (skillLevelUpRate == -1)
            {
                skillLevelUpRate = 0;
            }
            int up = Mathf.RoundToInt((float)skillLevelUpRate * 100);
            mSkillLvUp_txt.String = Math.Min(up, 100) + "%";

            // コンボ発動率+1
            if (comboSkillLevelUpRate == -1)
            {
                comboSkillLevelUpRate = 0;
            }
            up = Mathf.RoundToInt((float)comboSkillLevelUpRate * 100);
            mComboSkillLvUp_txt.String = Math.Min(up, 100) + "%";

            // レベル
            bool isMaxLevel = card.MaxLevel <= levelAfter || !(card.MaxLevel > card.Level);
            // True for any level gain, including a gain of one level.
            bool isMultiLevelUp = levelAfter > card.Level;
            // Exactly one of the three level clips ends up visible in every branch.
            if (isMaxLevel)
            {
                mMaxLevel_mc.visible = true;
                mNextLevel_mc.visible = false;
                mNextLevelExp_mc.visible = false;
            }
            else
            {
                mMaxLevel_mc.visible = false;
                if (isMultiLevelUp)
                {
                    mNextLevelExp_mc.visible = false;
                    mNextLevel_mc.visible = true;
                    // Example: levelAfter 12 and MaxLevel 50 display "12/50".
                    mNextLevel_txt.String = levelAfter + "/" + card.MaxLevel;
                }
                else
                {
                    // With no level gained, the EXP still needed is shown; its text was already
                    // set from nextLevelEXPAfter.
                    mNextLevelExp_mc.visible = true;
                    mNextLevel_mc.visible = false;
                }
            }
				
            // HP
            mHPPlus_txt.String = string.Format("+{0}", hpPlus);
            // ATK
            mATKPlus_txt.String = string.Format("+{0}", atkPlus);
        }

        public void SetVisibleThumb(bool state)
        {
            mThumb_mc.visible = state;
        }

        public void ReloadThumb()
        {
            mThumb_mc.Reload();
        }

        /// <summary>
        /// 各表示のAdd
        /// </summary>
        protected void AddChildren()
        {
            AddObtainExp();
            AddNextLevelExp();
            AddNextLevel();
            AddMaxLevel();
            AddRequiredGold();
            AddSkillLevelUp();
            AddComboSkillLevelUp();
            AddCardThumbnail();
            AddProgressBar();
            AddHPPlus();
            AddATKPlus();
        }

        /// <summary>
        /// Must assign mThumb_mc; the rest of the class assumes it exists.
        /// </summary>
        protected abstract void AddCardThumbnail();

        // 獲得経験値
        protected virtual void AddObtainExp()
        {
            // A right-aligned number attached directly to the asset, so it is never hidden by the
            // level clips.
            mObtainExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100, Align.RIGHT);
            mAsset_mc.addChild(mObtainExp_txt);
        }

        // 次のレベルまで必要な経験値
        protected virtual void AddNextLevelExp()
        {
            mNextLevelExp_mc = AsMovieClip(mAsset_mc, "nextLevelEXP_mc");
            mNextLevelExp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BROWN100, Align.RIGHT);
            // Parented to the clip so it shares the clip's visibility.
            mNextLevelExp_mc.addChild(mNextLevelExp_txt);
        }

        // 解放可能レベル
        protected virtual void AddNextLevel()
        {
            mNextLevel_mc = AsMovieClip(mAsset_mc, "nextLevel_mc");
            mNextLevel_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED100, Align.RIGHT);
            mNextLevel_mc.addChild(mNextLevel_txt);
        }

        // 必要ゴールド
        protected virtual void AddRequiredGold()
        {
            mRequiredGold_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT);
            mAsset_mc.addChild(mRequiredGold_txt);
        }

        protected virtual void AddSkillLevelUp()
        {
            mSkillLvUp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mSkillLvUp_txt);
        }

        protected virtual void AddComboSkillLevelUp()
        {
            mComboSkillLvUp_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mComboSkillLvUp_txt);
        }


        protected virtual void AddHPPlus()
        {
            mHPPlus_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mHPPlus_txt);
        }
        protected virtual void AddATKPlus()
        {
            mATKPlus_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
            mAsset_mc.addChild(mATKPlus_txt);
        }

        // 最大値のレベル
        private void AddMaxLevel()
        {
            // Only looked up, with no text of its own; Update switches its visibility.
            mMaxLevel_mc = AsMovieClip(mAsset_mc, "maxLevel_mc");
        }

        // 解放可能レベル表示
        private void AddProgressBar()
        {
            // The layout clip from the asset is handed to the progress bar, and the bar itself is
            // then added to the asset.
            var layout_mc = AsMovieClip(mAsset_mc, "progressBar_mc");
            mProgressBar_mc = new NextLevelProgressBar(layout_mc);
            mAsset_mc.addChild(mProgressBar_mc);
        }
    }
}
