/*
 * Shows a card's level-up result low on the stage: the level number, the experience gauge and the
 * experience still needed. The constructor only builds and places the view. The owner must call
 * StartAnimation, which runs the title drop and the gauge fill and, after 2300 ms, the exit,
 * ending in a single call of the callback. Destroy removes the gauge's tweens and clears the
 * callback.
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
    /// レベルアップ演出: the level before and after, and the experience gauge filling from its
    /// old rate to its new one, with the experience left to the next level.
    /// </summary>
    public class PowerUpViewLevelUp : AppDisplayObjectContainer
    {
        /// <summary>
        /// Level before and after the power-up; a higher After is what counts as a level-up.
        /// </summary>
        private ImmutableBeforeAfterModel<int> mLevel;
        /// <summary>
        /// Experience progress toward the next level, as rates that are clamped to 0 to 1 before
        /// use.
        /// </summary>
        private ImmutableBeforeAfterModel<float> mEXPProgress;
        private long mNextLevelEXP;
        private Action mAnimatedCallback;

        private MovieClip mTitle_mc;
        private MovieClip mGauge_mc;
        private BitmapFontDisplay mLevel_mc;
        private BitmapFontDisplay mNextEXP_mc;

        public PowerUpViewLevelUp(ImmutableBeforeAfterModel<int> level, ImmutableBeforeAfterModel<float> expProgress, long nextLevelEXP, Action animatedCallback)
        {
            mLevel = level;
            mEXPProgress = expProgress;
            mNextLevelEXP = nextLevelEXP;
            mAnimatedCallback = animatedCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // The gauge's tweens go first, because the fill's completion handler writes to
            // mLevel_mc, which is destroyed next.
            RemoveTweens(mGauge_mc);
            mLevel_mc.Destroy();
            mNextEXP_mc.Destroy();
            mAnimatedCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// The title drops in, the gauge fills (wrapping once per level gained) and the new level
        /// shows; the view leaves after a short wait.
        /// </summary>
        public void StartAnimation()
        {
            float targetY = mTitle_mc.y;
            // The title starts 80 above its place and bounces down into it over 0.5 s.
            mTitle_mc.y -= 80;
            FadeIn(mTitle_mc, 0.1f, 0f, false, "linear");
            MoveTo(mTitle_mc, mTitle_mc.x, targetY, 0.5f, 0f, false, "easeOutBounce");

            bool levelUp = mLevel.After > mLevel.Before;
            mGauge_mc.scaleX = Mathf.Clamp01(mEXPProgress.Before);
            // With a level-up the gauge first fills to full, whatever After is; the fill starts
            // after a 0.3 s delay and runs for 0.6 s.
            var fill = ScaleXTo(mGauge_mc, levelUp ? 1f : Mathf.Clamp01(mEXPProgress.After), 0.6f, 0.3f, true, "easeOutQuad");
            fill.OnComplete(() =>
            {
                // The level number switches from Before to After only when the first fill ends.
                mLevel_mc.Num = mLevel.After;
                if (levelUp)
                {
                    AudioManager.PlayAudioEvent("sfx_sys030");
                    // The gauge restarts from empty and fills to the new rate: for levels 5 to 6
                    // with rates 0.6 and 0.2 it goes 0.6 to 1, shows 6, then goes 0 to 0.2. The
                    // wrap happens once however many levels were gained.
                    mGauge_mc.scaleX = 0f;
                    ScaleXTo(mGauge_mc, Mathf.Clamp01(mEXPProgress.After), 0.4f, 0f, true, "easeOutQuad");
                }
            });

            ReversiD.Utils.Timer.SetTimeout(2300, () =>
            {
                // The view slides 50 down over 0.4 s while a 0.15 s fade runs, and Complete fires
                // when the fade ends.
                MoveTo(this, x, y + 50, 0.4f, 0.0f, false, "linear");
                FadeOut(this, 0.15f, 0f, false, "linear")
                    .OnComplete(() =>
                    {
                        Complete();
                    });
            }, "PowerUpViewLevelUp");
        }

        protected override void Layout()
        {
            base.Layout();
            Rect contentRect = LayoutUtils.CalculateContentRect(0, 0);
            float scale = contentRect.width / 1024;
            x = LayoutUtils.STAGE_W * 0.5f;
            // Centred horizontally, 78% of the way down the stage.
            y = LayoutUtils.STAGE_H * 0.78f;
            Scale(mAsset_mc, scale);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUp"));
            mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
            // Hidden at build time; StartAnimation brings the title in with a fade.
            mTitle_mc.visible = false;
            mGauge_mc = AsMovieClip(AsMovieClip(mAsset_mc, "gauge_mc"), "bar_mc");

            mLevel_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1f);
            mLevel_mc.Num = mLevel.Before;
            AsMovieClip(mAsset_mc, "level_mc").addChild(mLevel_mc);

            mNextEXP_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
            mNextEXP_mc.Size = 40;
            mNextEXP_mc.String = mNextLevelEXP.ToString();
            AsMovieClip(mAsset_mc, "nextExp_mc").addChild(mNextEXP_mc);
        }

        private void Complete()
        {
            if (mAnimatedCallback != null)
            {
                mAnimatedCallback();
                mAnimatedCallback = null;
            }
        }
    }
}
