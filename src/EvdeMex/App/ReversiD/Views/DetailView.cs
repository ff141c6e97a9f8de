/*
 * Wraps a movie clip in a container that takes the clip's position, moves the clip to the
 * container's origin, disables its mouse input and starts hidden.
 */
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
    public class DetailView : DisplayObjectContainer
    {
        public DetailView(MovieClip asset)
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
