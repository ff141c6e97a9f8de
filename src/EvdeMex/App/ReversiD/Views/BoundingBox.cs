/*
 * Holds a single black rectangle clip whose alpha defaults to 0, giving a shape that takes up
 * space and bounds without being seen.
 */
using UnityEngine;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
    public class BoundingBox : DisplayObjectContainer
    {
        private MovieClip mBox_mc;

        public BoundingBox(float alpha = 0)
        {
            mBox_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "BlackRectangle");
            mBox_mc.alpha = alpha;
            addChild(mBox_mc);
        }
    }
}
