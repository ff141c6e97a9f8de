/*
 * Builds the black-and-white match's totalization-term screen from the BWMATCH clip and wires its
 * detail button to a callback. The owner sets the callback after construction with
 * SetDetailCallback. Until then, and after Destroy, a tap does nothing.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// The black-and-white match while its results are being added up: the notice and the button
    /// opening the match's description.
    /// </summary>
    public class BWMatchTotalizationTermView : AppDisplayObjectContainer
    {
        private Action mDetailCallback;
        private UIShiftDownButton mDetailButton;

        public BWMatchTotalizationTermView()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BWMatchTotalizationTermView"));
            // The handler reads mDetailCallback when the tap happens, not when the button is
            // built, so a callback set later still takes effect.
            mDetailButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "detail_btn"), sender => {
                if (mDetailCallback != null) {
                    mDetailCallback();
                }
            });
            Layout();
        }

        public override void Destroy()
        {
            mDetailButton.Destroy();
            mDetailCallback = null;
            base.Destroy();
        }

        public void SetDetailCallback(Action detailCallback)
        {
            mDetailCallback = detailCallback;
        }
    }
}
