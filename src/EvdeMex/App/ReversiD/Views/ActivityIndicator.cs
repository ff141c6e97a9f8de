/*
 * Loading spinner view. Its constructor picks one movie clip by style and loads it as the asset.
 * Start and Stop show or hide the view while playing or stopping that clip.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
    public class ActivityIndicator : AppDisplayObjectContainer
    {
        ActivityIndicatorStyle mStyle;
        MovieClip mc;

        public ActivityIndicator(ActivityIndicatorStyle style = ActivityIndicatorStyle.PIECE_WHITE)
        {
            mStyle = style;
            AddChildren();
            Layout();
        }

        public void StartAnimation()
        {
            // The view is made visible before playing; StopAnimation hides it as it stops.
            this.visible = true;
            mc.play();
        }

        public void StopAnimation()
        {
            this.visible = false;
            mc.stop();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        void AddChildren()
        {
            string name = null;
            switch (mStyle)
            {
                case ActivityIndicatorStyle.LOADING:
                    name = "Loading";
                    break;

                case ActivityIndicatorStyle.PIECE_WHITE:
                    name = "ActivityIndicator";
                    break;

                case ActivityIndicatorStyle.PIECE_BLACK:
                    name = "ActivityIndicator_black";
                    break;
            }

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, name));

            // The clip is kept so Start and Stop can drive it; AddAsset must run first because it
            // fills mAsset_mc.
            mc = mAsset_mc as MovieClip;
        }
    }
}
