/*
 * Footer bar built from a subclass-supplied clip that must contain a "base_mc" child; the clip is
 * stretched to stage width and pinned to the bottom of the stage. AddChildren must run before
 * Layout, because Layout reads mBase_mc's height.
 */
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractFooterView : AppDisplayObjectContainer
    {
        private MovieClip mBase_mc;

        public AbstractFooterView()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();

            LayoutUtils.FitToStageWidth(this.mAsset_mc);
            // The base height is multiplied by scaleX, which is also used as the vertical factor.
            // For example, a 100-unit base at scale 0.5 on a 768-high stage lands at y 718.
            this.mAsset_mc.y = LayoutUtils.STAGE_H - this.mBase_mc.height * this.mAsset_mc.scaleX;
        }

        protected virtual void AddChildren()
        {
            this.AddAsset(CreateAsset());
            this.mBase_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "base_mc");
        }

        /// <summary>
        /// アセットを生成して返す
        /// </summary>
        /// <returns></returns>
        protected abstract MovieClip CreateAsset();
    }
}
