/*
 * Plays the banner particle clip in a loop on top of what BlinkView provides; Destroy removes the
 * clip's ENTER_FRAME listeners before the base teardown.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BannerEffectView : BlinkView
    {
        private MovieClip mEffect_mc;

        public BannerEffectView()
        {
            mEffect_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES, "BannerEffect");
            AddAsset(mEffect_mc);
            LoopFrame(mEffect_mc, 30);
        }

        public override void Destroy()
        {
            mEffect_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
            base.Destroy();
        }
    }
}
