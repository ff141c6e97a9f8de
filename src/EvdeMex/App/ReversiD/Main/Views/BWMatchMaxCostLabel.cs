/*
 * Shows a maximum-cost row: a cost icon from SelectMenuIconFactory.CostBy at 80% scale next to
 * text naming the cost. A cost of zero or less builds nothing. Destroy detaches the icon before
 * calling the base Destroy.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using pumpkin.display;

    public class BWMatchMaxCostLabel : BWMatchLabel {

        private int mMaxCost;
        private DisplayObject mIcon_mc;

        public BWMatchMaxCostLabel(int maxCost, BWMatchTeam team) : base(team) {
            this.mMaxCost = maxCost;
            // Matches the check in the panel that creates this label, so a non-positive cost gives
            // an empty label.
            if (mMaxCost <= 0) { return; }

            AddChildren();
        }

        public override void Destroy() {
            RemoveIcon();

            base.Destroy();
        }

        private void AddChildren() {
            AddAsset();
            AddIcon();
            AddName();
        }

        private void AddIcon() {
            this.mIcon_mc = SelectMenuIconFactory.CostBy(mMaxCost);
            mIcon_mc.scaleX = mIcon_mc.scaleY = 0.8f;
            mAsset_mc.addChild(mIcon_mc);
        }

        private void AddName() {
            this.mName_txt = CreateNameLabel(67, 7, 330);
            // The caption puts the number into a fixed string, e.g. maxCost 5 gives "最大cost5".
            mName_txt.text = string.Format("最大cost{0}", mMaxCost);
            mAsset_mc.addChild(mName_txt);
        }

        private void RemoveIcon() {
            if (this.mIcon_mc != null) {
                // The icon is only detached and its reference cleared; no Destroy is called on it.
                mAsset_mc.removeChild(mIcon_mc);
                this.mIcon_mc = null;
            }
        }

    }

}
