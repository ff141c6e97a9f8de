/*
 * Footer of the Othelloto screen, built from the OTHELLOTO clip. It holds the spin button, and
 * inside that button a cream bitmap number showing the current grade's ticket price. Update
 * switches the button and the price between a grade's values and a disabled state with a dash. A
 * tap calls the spin callback only while the button is enabled.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Footer of the Othelloto screen: the spin button with the current grade's price in tickets.
    /// </summary>
    public class OthellotoFooterView : AbstractFooterView
    {
        private const float PSD_FOOTER_HEIGHT = 220f;

        private Action mSpinCallback;
        private UIShiftDownButton mSpinButton;
        private BitmapFontDisplay mPrice_mc;

        public OthellotoFooterView(Action spinCallback)
        {
            mSpinCallback = spinCallback;
            AddChildren();
            Layout();
        }

        /// <summary>
        /// Footer height in stage units.
        /// </summary>
        public float BaseHeight
        {
            // The PSD height is multiplied by the asset's horizontal scale. A scale of 0.5 gives
            // 110.
            get { return PSD_FOOTER_HEIGHT * mAsset_mc.scaleX; }
        }

        public override void Destroy()
        {
            mSpinButton.Destroy();
            mPrice_mc.Destroy();
            mSpinCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Shows the grade's price; with no grade the spin button is off.
        /// </summary>
        public void Update(IOthellotoGrade currentGrade)
        {
            mSpinButton.Enabled = currentGrade != null;
            // A grade with price 5 shows "x 5". With no grade, "-" is shown and spinning is
            // disabled.
            mPrice_mc.String = currentGrade == null ? "-" : "x " + currentGrade.Price;
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.OTHELLOTO, "OthellotoFooterView");
        }

        protected override void AddChildren()
        {
            base.AddChildren();
            var spin_btn = mAsset_mc.AsMovieClip("spin_btn");
            mSpinButton = new UIShiftDownButton(spin_btn, (button) => {
                // Enabled is checked again in the handler, so a tap while no grade is set never
                // reaches the callback.
                if (mSpinButton.Enabled && mSpinCallback != null) {
                    mSpinCallback();
                }
            });
            mSpinButton.EnabledFrame = true;

            mPrice_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
            mPrice_mc.Size = 40;
            mPrice_mc.x = 435;
            mPrice_mc.y = 133;
            // The price is a child of the spin button at (435, 133) in the button's own
            // coordinates, so it moves along with the button.
            spin_btn.addChild(mPrice_mc);
        }
    }
}
