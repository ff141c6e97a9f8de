/*
 * Plays a label animation in which an icon container snaps back to its scale and each numbered
 * letter clip in the asset drops into place one after another. Letters are found by name from
 * c_1_mc up to the asset's child count. Each letter gets its own fade, scale and move tweens after
 * a staggered delay. The caller's completion is tied to the last letter's move.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using System;

namespace EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect
{
    public class ClassUpLabelEffect : AppDisplayObjectContainer, IClassChangeLabelEffect
    {
        private AppDisplayObjectContainer mIconContainer_mc;

        public ClassUpLabelEffect()
        {
            mIconContainer_mc = new AppDisplayObjectContainer();
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassUpView"));
            // The icon container starts at the minimum layout scale and the asset at the maximum.
            Scale(mIconContainer_mc, LayoutUtils.MIN_SCALE);
            Scale(mAsset_mc, LayoutUtils.MAX_SCALE);

            visible = false;
        }

        /// <summary>
        /// Invokes completion when the last letter's move tween ends; with no children in the asset,
        /// at once.
        /// </summary>
        public void StartAnimation(Action completion)
        {
            visible = true;

            // Remembers the container's current scale, collapses it to 0, then tweens back to that
            // scale with zero duration and zero delay.
            var scale = mIconContainer_mc.scaleX;
            Scale(mIconContainer_mc, 0f);
            ScaleTo(mIconContainer_mc, scale, 0f, 0f, false, "easeInOutExpo");

            var iconCount = mAsset_mc.numChildren;
            if (iconCount == 0) { completion(); }

            for (var i = 1; i <= iconCount; i++)
            {
                var icon_mc = mAsset_mc.AsMovieClip("c_" + i + "_mc");
                // The delay grows by 0.15 seconds per letter after 0.5 seconds: letter 1 waits 0.5
                // seconds and letter 3 waits 0.8 seconds.
                var waitSec = (i - 1) * 0.15f + 0.5f;
                icon_mc.visible = false;
                Scale(icon_mc, 4f);
                FadeIn(icon_mc, 0.1f, waitSec, false, "linear");
                ScaleTo(icon_mc, 1f, 0.25f, waitSec, false, "easeInOutBack");

                // The target is read before the shift below, so the move ends at the letter's
                // laid-out position.
                var t = MoveTo(icon_mc, icon_mc.x, icon_mc.y, 0.35f, waitSec, false, "easeOutBack");
                if (i == iconCount)
                {
                    t.OnComplete(() =>
                    {
                        completion();
                    });
                }

                // The letter is moved 100 pixels up and to x 0 only after the tween has taken its
                // target, so the move brings it back from that offset.
                icon_mc.y -= 100;
                icon_mc.x = 0f;
            }
        }

        public void Dispose()
        {
        }
    }
}
