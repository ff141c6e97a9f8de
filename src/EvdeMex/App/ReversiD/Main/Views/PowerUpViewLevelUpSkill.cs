/*
 * Shows a skill level-up result low on the stage: the skill's title, the old level and the new
 * one. As with the level-up view, the constructor only builds and places it. The owner calls
 * StartAnimation, which drops the title and pops the new level in. After 2300 ms it slides and
 * fades the view out, then runs the callback once.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// スキルレベルアップ演出: the skill's (or the combo skill's) level before and after.
    /// </summary>
    public class PowerUpViewLevelUpSkill : AppDisplayObjectContainer
    {
        private ImmutableBeforeAfterModel<int> mSkillLevel;
        /// <summary>
        /// Picks between the skill title and the combo skill title in AddChildren.
        /// </summary>
        private bool mIsCombo;
        private Action mAnimatedCallback;

        private MovieClip mTitle_mc;
        private BitmapFontDisplay mBefore_mc;
        private BitmapFontDisplay mAfter_mc;

        public PowerUpViewLevelUpSkill(ImmutableBeforeAfterModel<int> skillLevel, bool isCombo, Action animatedCallback)
        {
            mSkillLevel = skillLevel;
            mIsCombo = isCombo;
            mAnimatedCallback = animatedCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mBefore_mc.Destroy();
            mAfter_mc.Destroy();
            mAnimatedCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// The title drops in, then the new level pops after the old one; the view leaves after a
        /// 2300 ms wait.
        /// </summary>
        public void StartAnimation()
        {
            float targetY = mTitle_mc.y;
            mTitle_mc.y -= 80;
            FadeIn(mTitle_mc, 0.1f, 0f, false, "linear");
            MoveTo(mTitle_mc, mTitle_mc.x, targetY, 0.5f, 0f, false, "easeOutBounce");
            // The sound plays at the start, with the title's drop, not when the new level appears.
            AudioManager.PlayAudioEvent("sfx_sys030");

            // The new level starts at zero size and grows to full size after a 0.4 s delay, so it
            // appears as the title's 0.5 s bounce settles.
            mAfter_mc.scaleX = mAfter_mc.scaleY = 0f;
            ScaleTo(mAfter_mc, 1f, 0.4f, 0.4f, true, "easeOutBack");

            ReversiD.Utils.Timer.SetTimeout(2300, () =>
            {
                // The view slides 50 down over 0.4 s while a shorter 0.15 s fade runs; the
                // callback waits only for the fade.
                MoveTo(this, x, y + 50, 0.4f, 0.0f, false, "linear");
                FadeOut(this, 0.15f, 0f, false, "linear")
                    .OnComplete(() =>
                    {
                        Complete();
                    });
            }, "PowerUpViewLevelUpSkill");
        }

        protected override void Layout()
        {
            base.Layout();
            Rect contentRect = LayoutUtils.CalculateContentRect(0, 0);
            float scale = contentRect.width / 1024;
            x = LayoutUtils.STAGE_W * 0.5f;
            // Same spot as the level-up popup: centred horizontally, 78% of the way down the
            // stage.
            y = LayoutUtils.STAGE_H * 0.78f;
            Scale(mAsset_mc, scale);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUpSkill"));
            mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
            // Frame 1 is the skill's title, frame 2 the combo skill's.
            mTitle_mc.gotoAndStop(mIsCombo ? 2 : 1);
            mTitle_mc.visible = false;

            // The old level is drawn in cream and the new one in yellow, both centred in their
            // holders.
            mBefore_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.CENTER, 1f);
            mBefore_mc.Num = mSkillLevel.Before;
            AsMovieClip(mAsset_mc, "before_mc").addChild(mBefore_mc);

            mAfter_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.CENTER, 1f);
            mAfter_mc.Num = mSkillLevel.After;
            AsMovieClip(mAsset_mc, "after_mc").addChild(mAfter_mc);
        }

        private void Complete()
        {
            if (mAnimatedCallback != null)
            {
                mAnimatedCallback();
                // Cleared after it runs, so the callback fires only once.
                mAnimatedCallback = null;
            }
        }
    }
}
