using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Footer of the deck selection before a player battle: the select button, enabled only while
    /// the shown deck is usable, and the cancel button.
    /// </summary>
    public class SelectDeckViewFooter : AbstractFooterView {
        Action mSelectCallback;
        Action mCancelCallback;
        UIShiftDownButton mSelectButton;
        UIShiftDownButton mCancelButton;

        public SelectDeckViewFooter(Action selectCallback, Action cancelCallback) {
            mSelectCallback = selectCallback;
            mCancelCallback = cancelCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy() {
            mSelectButton.Destroy();
            mCancelButton.Destroy();
            mSelectCallback = null;
            mCancelCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// The sound the select button plays when tapped while enabled.
        /// </summary>
        public string SeClickEnabled {
            get { return mSelectButton.SeClickEnabled; }
            set { mSelectButton.SeClickEnabled = value; }
        }

        public bool SelectButtonEnabled {
            get { return mSelectButton.Enabled; }
            set { mSelectButton.Enabled = value; }
        }

        protected override pumpkin.display.MovieClip CreateAsset() {
            return LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "SelectDeckViewFooter");
        }

        protected override void AddChildren() {
            base.AddChildren();
            var select_btn = mAsset_mc.AsMovieClip("select_btn");
            mSelectButton = new UIShiftDownButton(select_btn, (button) => {
                // A disabled button still reports taps, so the state is checked here.
                if (mSelectButton.Enabled && mSelectCallback != null) {
                    mSelectCallback();
                }
            });
            mSelectButton.EnabledFrame = true;
            var cancel_btn = mAsset_mc.AsMovieClip("cancel_btn");
            mCancelButton = new UIShiftDownButton(cancel_btn, (button) => {
                if (mCancelCallback != null) {
                    mCancelCallback();
                }
            });
        }
    }
}
