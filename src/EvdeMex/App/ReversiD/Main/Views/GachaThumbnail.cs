/*
 * Gacha reward tile: a MAIN_ASSETS clip wrapped in a shift-down button that runs the supplied
 * callback when pressed, with Update choosing which frame of the clip is shown.
 */
using System;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class GachaThumbnail : Thumbnail
    {
        public GachaThumbnail(Action callback)
        {
            AddChildren();
            // The callback is checked at press time, so a null callback gives a button that does
            // nothing.
            new UIShiftDownButton(mAsset_mc, (UIButton sender) =>
            {
                if (callback != null)
                {
                    callback();
                }
            }, null);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(int pos)
        {
            MovieClip mc = mAsset_mc as MovieClip;
            // pos is a frame number passed straight to gotoAndStop; RewardThumbnail passes the
            // reward's GachaInfo cast to int.
            mc.gotoAndStop(pos);
        }

        protected virtual void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GachaThumbnail"));
        }
    }
}
