/*
 * Shows a balloon tag with two frames, frame 2 for a bonus and frame 1 otherwise. In bonus mode it
 * also attaches a highlight particle effect to the asset. Update always removes the current
 * highlight before possibly adding one, so at most one highlight exists at a time. Destroy removes
 * it before the base teardown.
 */
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views {
    public class CustomBattleTagBonusView : EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer {
        //============================================================
        // declaration area.
        //============================================================
        private MovieClip mTag_mc;
        /// <summary>
        /// Null whenever no bonus highlight is shown; AddHighlight and RemoveHighlight keep it in
        /// step with the particle's lifetime.
        /// </summary>
        private HighlightParticle mHighlight;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleTagBonusView() {
            // A null asset is passed, so mAsset_mc holds only the balloon added by AddChildren.
            AddAsset(null);
            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            RemoveHighlight();
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void Update(bool isBonus) {
            // Frame 2 is the bonus look and frame 1 the normal look, the same frame AddChildren
            // starts with.
            mTag_mc.gotoAndStop(isBonus ? 2 : 1);

            // Because the highlight is removed first, repeated Update(true) calls replace the
            // particle with a new one rather than stacking them.
            RemoveHighlight();
            if (isBonus) {
                AddHighlight();
            }
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            mTag_mc = EvdeMex.App.ReversiD.Assets.LinkageSWF.CreateMovieClip(EvdeMex.App.ReversiD.Assets.LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleCellBalloonBonus");
            mTag_mc.gotoAndStop(1);

            mAsset_mc.addChild(mTag_mc);
        }

        private void AddHighlight() {
            // The null check keeps a second particle from being created while one already exists.
            if (mHighlight != null) {
                return;
            }

            mHighlight = new HighlightParticle(mAsset_mc);
        }

        private void RemoveHighlight() {
            if (mHighlight == null) {
                return;
            }

            mHighlight.Destroy();
            // The field is cleared after Destroy so later calls see no highlight and do not
            // destroy it twice.
            mHighlight = null;
        }
    }
}
