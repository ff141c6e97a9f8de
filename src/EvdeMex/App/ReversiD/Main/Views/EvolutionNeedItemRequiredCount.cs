/*
 * Shows how many of an evolution item are held against how many are needed, as a two-digit
 * now/required string. Two centered bitmap number displays are created, one black and one red.
 * Update shows the red one when the held count is below the requirement and writes the text only
 * into the visible one. Destroy destroys both displays before the base teardown.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Views;

    /// <summary>Data needs of evolution nobilitation</summary>
    public class EvolutionNeedItemRequiredCount : AppDisplayObjectContainer {

        private BitmapFontDisplay mBlack_mc;

        private BitmapFontDisplay mRed_mc;

        public EvolutionNeedItemRequiredCount() {
            AddChildren();
            Layout();
        }

        public override void Destroy() {
            RemoveNumbers();
            base.Destroy();
        }

        public void Update(int now, int required) {
            bool isLack = now < required;
            mBlack_mc.visible = !isLack;
            mRed_mc.visible = isLack;

            // Each number is padded to at least two digits, so 3 of 10 gives 03/10 in red and 12
            // of 5 gives 12/05 in black; numbers with three digits are not cut.
            var str = now.ToString().PadLeft(2, '0') + "/" + required.ToString().PadLeft(2, '0');
            // Only the visible display is written, so the hidden one keeps its older string until
            // a later call shows it.
            if (isLack) {
                mRed_mc.String = str;
            } else {
                mBlack_mc.String = str;
            }
        }

#region Construction
        private void AddChildren() {
            AddAsset(null);
            AddNumbers();
        }

        private void AddNumbers() {
            mBlack_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,
                                                         NumberStyle.GOLD_PLATE_BLACK54,
                                                         Align.CENTER);
            mAsset_mc.addChild(mBlack_mc);

            mRed_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,
                                                       NumberStyle.GOLD_PLATE_RED54,
                                                       Align.CENTER);
            mAsset_mc.addChild(mRed_mc);
        }

        private void RemoveNumbers() {
            if (mBlack_mc != null) { mBlack_mc.Destroy(); }
            if (mRed_mc != null) { mRed_mc.Destroy(); }
        }
#endregion
    }
}
