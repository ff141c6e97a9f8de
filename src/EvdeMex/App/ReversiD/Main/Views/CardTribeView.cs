/*
 * Shows a tribe by stopping the asset at the frame equal to the tribe's enum value.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardTribeView : AppDisplayObjectContainer
    {
        public CardTribeView(MovieClip asset) : base(asset)
        {
            asset.stop();
        }

        #region Destroy
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        #region Update
        public void Update(Tribe tribe)
        {
            (mAsset_mc as MovieClip).gotoAndStop((int)tribe);
        }

        #endregion
    }
}
