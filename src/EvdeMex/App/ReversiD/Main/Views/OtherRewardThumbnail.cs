/*
 * Tile for rewards with no dedicated view: a single multi-frame clip, stopped on creation, whose
 * frame is then picked by label.
 */
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class OtherRewardThumbnail : Thumbnail
    {
        private MovieClip mThumb_mc;

        public OtherRewardThumbnail()
        {
            AddChildren();
        }

        public void UpdateThumbnail(string to)
        {
            if(mThumb_mc != null)
            {
                // to is a frame label; RewardThumbnail passes the reward's Id.
                mThumb_mc.gotoAndStop(to);
            }
        }

        protected virtual void AddChildren()
        {
            mThumb_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "OtherRewardThumbnail");
            // Stopped before use so the clip holds still until a frame is chosen.
            mThumb_mc.stopAll();
            AddAsset(mThumb_mc);
        }
    }
}
