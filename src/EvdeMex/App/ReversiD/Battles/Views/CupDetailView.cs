/*
 * Wraps a movie clip in a container that takes over the clip's position, moves the clip to the
 * container's origin, turns off its mouse input and starts hidden.
 */
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class CupDetailView : pumpkin.display.DisplayObjectContainer
    {
        public CupDetailView(MovieClip asset)
        {
            var v = new Vector2(asset.x, asset.y);
            asset.x = 0;
            asset.y = 0;
            addChild(asset);
            x = v.x;
            y = v.y;
            asset.mouseEnabled = asset.mouseChildrenEnabled = false;
            visible = false;
        }
    }
}
