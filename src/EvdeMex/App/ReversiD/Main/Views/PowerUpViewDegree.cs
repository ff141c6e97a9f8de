/*
 * Plays a short popup for a power-up's success degree. It builds the label and multiplier, centres
 * itself on the stage and starts its own animation from the constructor. The popup grows in, waits
 * 1500 ms, fades out and then runs the callback at most once; Destroy clears the callback so it no
 * longer fires.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 強化成功度の演出: the degree's label (its frame is the degree's value) and the multiplier
    /// the experience got; it leaves by itself and then calls back.
    /// </summary>
    public class PowerUpViewDegree : AppDisplayObjectContainer
    {
        private PowerUpDegree mDegree;
        private float mCoefficient;
        private Action mAnimatedCallback;

        private MovieClip mDegree_mc;
        private BitmapFontDisplay mCoefficient_mc;

        public PowerUpViewDegree(PowerUpDegree degree, float coefficient, Action animatedCallback)
        {
            mDegree = degree;
            mCoefficient = coefficient;
            mAnimatedCallback = animatedCallback;
            AddChildren();
            Layout();
            StartAnimation();
        }

        public override void Destroy()
        {
            mCoefficient_mc.Destroy();
            mAnimatedCallback = null;
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            Rect contentRect = LayoutUtils.CalculateContentRect(0, 0);
            // Same scale as the other power-up views: content width over the 1024 layout width.
            float scale = contentRect.width / 1024;
            x = LayoutUtils.STAGE_W * 0.5f;
            y = LayoutUtils.STAGE_H * 0.5f;
            Scale(mAsset_mc, scale);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewDegree"));
            mDegree_mc = AsMovieClip(mAsset_mc, "degree_mc");
            // The degree's enum value is used directly as the label's frame number.
            mDegree_mc.gotoAndStop((int)mDegree);

            mCoefficient_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.CENTER, 1f);
            // One decimal place: a coefficient of 1.5 shows as "x1.5" and 2 as "x2.0".
            mCoefficient_mc.String = "x" + mCoefficient.ToString("0.0");
            AsMovieClip(mAsset_mc, "coefficient_mc").addChild(mCoefficient_mc);
        }

        private void StartAnimation()
        {
            // Starts at zero size and grows back to the layout scale, recomputed here from the
            // content width.
            mAsset_mc.scaleX = mAsset_mc.scaleY = 0f;
            float scale = LayoutUtils.CalculateContentRect(0, 0).width / 1024;
            ScaleTo(mAsset_mc, scale, 0.3f, 0f, true, "easeOutBack");
            // A failure degree plays a different sound from every other degree.
            AudioManager.PlayAudioEvent(mDegree == PowerUpDegree.FAILURE ? "sfx_sys003" : "sfx_sys030");

            ReversiD.Utils.Timer.SetTimeout(1500, () =>
            {
                FadeOut(this, 0.2f, 0f, false, "linear")
                    .OnComplete(() =>
                    {
                        if (mAnimatedCallback != null)
                        {
                            // The callback is cleared after it runs, so it fires only once.
                            mAnimatedCallback();
                            mAnimatedCallback = null;
                        }
                    });
            }, "PowerUpViewDegree");
        }
    }
}
