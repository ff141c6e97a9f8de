/*
 * A "new" marker whose clip comes from one of three asset libraries, chosen by type, and which
 * blinks through BlinkAlpha unless blinking is disabled. Mouse input is switched off on the clip,
 * so the marker does not take taps meant for what lies beneath it.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Assets;
    using UnityEngine;

    public class NewIcon : BlinkView
    {
        public NewIcon(NewIconType type, bool enabledBlink = true)
        {
            this.AddChildren(type, enabledBlink);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void AddChildren(NewIconType type, bool enabledBlink)
        {
            switch (type)
            {
                case NewIconType.CARD:
                    this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceNewIcon"));
                    break;
                case NewIconType.TAB:
                    this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "NewIcon"));
                    break;
                case NewIconType.CELL:
                    this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "NewIcon_L"));
                    break;
                // Any other type gets an empty asset.
                default:
                    this.AddAsset(null);
                    break;
            }

            if (enabledBlink)
            {
                this.BlinkAlpha(3.0f, 0, 1);
            }

            (this.mAsset_mc as MovieClip).mouseEnabled = false;
        }
    }
}
