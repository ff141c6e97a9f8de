/*
 * A bottom-left close bar stretched to the stage width, with a back button that can slide in
 * beside the close button. The Backable setter animates the switch. It shrinks the close button's
 * base by the back button's width, moves the label, and shows and enables the back button, or
 * reverses all of this. Both callbacks are optional and skipped when null.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using System;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.UIControls;
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using UnityEngine;

    public class ModalCloseButton : AppDisplayObjectContainer
    {
        public ModalCloseButton(Action callback, Action backCallback = null)
        {
            this.AddChildren(callback, backCallback);

            this.Layout();
        }

        public override void Destroy()
        {
            if (this.mButton != null)
            {
                this.mButton.Destroy();
                this.mButton = null;
            }

            if (this.mBack_btn != null)
            {
                this.mBack_btn.Destroy();
                this.mBack_btn = null;
            }

            base.Destroy();
        }

        public bool Backable
        {
            get
            {
                return this.mBackable;
            }

            set
            {
                // Returning early avoids restarting the tweens when the value does not change.
                if (this.mBackable == value)
                {
                    return;
                }

                this.mBackable = value;

                float duration = 0.1f;
                // When back is shown, the base shrinks by the back clip's source width; a 400 px
                // base with a 100 px back gives 300 px and scaleX 0.75. When back is hidden, the
                // scale returns to 1.
                float baseWidth = this.mBase_mc.srcWidth - (this.mBackable ? this.mBack_mc.srcWidth : 0);
                float scale = baseWidth / this.mBase_mc.srcWidth;
                this.ScaleXTo(this.mBase_mc, scale, duration, 0f, true, "easeOutExpo");
                // The label moves to half the new base width left of the base's x, so it follows
                // the resized base.
                float textX = this.mBase_mc.x - baseWidth / 2;
                this.MoveTo(this.mText_mc, textX, this.mText_mc.y, duration, 0f, true, "easeOutExpo");

                this.mBack_mc.visible = this.mBack_btn.Enabled = this.mBackable;
                // When hidden, the back clip is parked one width to the left; when shown, it
                // slides to x 0.
                float backX = this.mBackable ? 0f : -this.mBack_mc.srcWidth;
                this.MoveTo(this.mBack_mc, backX, 0, duration, 0f, true, "easeOutExpo");
            }
        }

        protected override void Layout()
        {
            // The asset is fitted to the width before the container is anchored, so the anchoring
            // uses the fitted size.
            LayoutUtils.FitToStageWidth(this.mAsset_mc);
            LayoutUtils.BottomLeft(this, 0, 0);
            base.Layout();
        }

        private void AddChildren(Action callback, Action backCallback)
        {
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ModalCloseButtonBackable"));
            MovieClip ui = AsMovieClip(this.mAsset_mc, "close_btn");
            this.mButton = new UIShiftDownButton(ui, (UIButton sender) =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

            this.mBase_mc = AsMovieClip(ui, "base_mc");
            this.mText_mc = AsMovieClip(ui, "text_mc");

            this.mBack_mc = AsMovieClip(this.mAsset_mc, "back_btn");
            this.mBack_btn = new UIShiftDownButton(this.mBack_mc, (UIButton sender) =>
            {
                if (backCallback != null)
                {
                    backCallback();
                }
            });
            this.mBack_btn.DisabledColor = Color.white;
            // The back button starts disabled to match the initial false of mBackable; only the
            // Backable setter enables it.
            this.mBack_btn.Enabled = false;
        }

        private bool mBackable;
        private MovieClip mBase_mc;
        private MovieClip mText_mc;
        private MovieClip mBack_mc;
        private UIShiftDownButton mButton;
        private UIShiftDownButton mBack_btn;
    }
}
