/*
 * Displays a cup-point amount on a thumbnail built from the CupPointThumbnail library clip. Update
 * passes the amount to the base class's UpdateAmount with false as the second argument.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Assets;

    public class CupPointThumbnail : Thumbnail {

        public CupPointThumbnail() {
            AddChildren();
        }

        public override void Destroy() {
            base.Destroy();
        }

        public void Update(long amount) {
            UpdateAmount(amount, false);
        }

        protected virtual void AddChildren() {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "CupPointThumbnail"));
        }
    }
}
