/*
 * Footer of the event deck editing screen, built from the DECK clip through CreateAsset. It turns
 * complete_btn and rule_btn into buttons that call the two callbacks given to the constructor.
 * Destroy releases both buttons and callbacks, so later taps do nothing.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Footer of the event deck editing screen: the complete button and the battle rule button.
    /// </summary>
    public class EditDeckViewFooter : AbstractFooterView {
        Action mCompleteCallback;
        Action mRuleCallback;
        UIShiftDownButton mCompleteButton;
        UIShiftDownButton mRuleButton;

        public EditDeckViewFooter(Action completeCallback, Action ruleCallback) {
            mCompleteCallback = completeCallback;
            mRuleCallback = ruleCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy() {
            mCompleteButton.Destroy();
            mRuleButton.Destroy();
            mCompleteCallback = null;
            mRuleCallback = null;
            base.Destroy();
        }

        protected override pumpkin.display.MovieClip CreateAsset() {
            return LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "EditDeckViewFooter");
        }

        protected override void AddChildren() {
            // The buttons are looked up in mAsset_mc, so the asset must exist by the time
            // base.AddChildren returns.
            base.AddChildren();
            var complete_btn = mAsset_mc.AsMovieClip("complete_btn");
            // Each handler checks its callback at tap time. A null callback passed to the
            // constructor simply makes that button inert.
            mCompleteButton = new UIShiftDownButton(complete_btn, (button) => {
                if (mCompleteCallback != null) {
                    mCompleteCallback();
                }
            });
            var rule_btn = mAsset_mc.AsMovieClip("rule_btn");
            mRuleButton = new UIShiftDownButton(rule_btn, (button) => {
                if (mRuleCallback != null) {
                    mRuleCallback();
                }
            });
        }
    }
}
