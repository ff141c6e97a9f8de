/*
 * A footer with a select button and a clear button, each forwarding taps to the matching callback
 * given to the constructor. CreateAsset supplies the footer clip. AddChildren runs the base setup
 * and then wraps the named child clips in buttons. Destroy releases both buttons before the base.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class SelectBoardsViewFooter : AbstractFooterView {
        Action mCompleteCallback;
        Action mClearCallback;
        UIShiftDownButton mCompleteButton;
        UIShiftDownButton mClearButton;

        /// <summary>
        /// The lambdas read the callback fields when tapped, so the fields only need to be set
        /// before the first tap. They are assigned before the buttons exist.
        /// </summary>
        public SelectBoardsViewFooter(Action completeCallback, Action clearCallback) {
            mCompleteCallback = completeCallback;
            mClearCallback = clearCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy() {
            // Both buttons are created by the constructor, so Destroy calls them without null
            // checks.
            mCompleteButton.Destroy();
            mClearButton.Destroy();
            base.Destroy();
        }

        protected override pumpkin.display.MovieClip CreateAsset() {
            return LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "SelectBoardsViewFooter");
        }

        protected override void AddChildren() {
            // The base setup runs before the child lookups below, which read mAsset_mc.
            base.AddChildren();
            var select_btn = mAsset_mc.AsMovieClip("select_btn");
            mCompleteButton = new UIShiftDownButton(select_btn, (button) => {
                mCompleteCallback();
            });
            var clear_btn = mAsset_mc.AsMovieClip("clear_btn");
            mClearButton = new UIShiftDownButton(clear_btn, (button) => {
                mClearCallback();
            });
        }
    }
}
