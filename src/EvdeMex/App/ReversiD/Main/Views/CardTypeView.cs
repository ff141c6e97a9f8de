/*
 * Shows a card type by stopping the asset at the frame number passed to Update.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardTypeView : AppDisplayObjectContainer
    {
        public CardTypeView(MovieClip asset) : base(asset)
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
        public void Update(int type)
        {
            (mAsset_mc as MovieClip).gotoAndStop(type);
        }

        #endregion
    }
}
