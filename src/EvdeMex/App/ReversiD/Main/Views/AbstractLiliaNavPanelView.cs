using System;
using UnityEngine;

using pumpkin.display;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

    /// <summary>
    /// Base of Lilia's navigation panels: an asset centred on the stage with an OK button, shown
    /// with a pop-in tween and its sound.
    /// </summary>
    public abstract class AbstractLiliaNavPanelView : AppDisplayObjectContainer {

        private const string OK_BUTTON_NAME = "ok_btn";

        private Action mOKCallback;
        private UIShiftDownButton mOKButton;

        protected AbstractLiliaNavPanelView(Action okCallback)
        {
            mOKCallback = okCallback;
            visible = false;
        }

        public override void Destroy()
        {
            DestroyOKButton();
            RemoveTweens();
            mOKCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Shows the panel growing from 0.8 to full size while fading in.
        /// </summary>
        public TweenerObj Show()
        {
            PlayShowSE();
            scaleX = scaleY = 0.8f;
            ScaleTo(this, 1f, 0.3f, 0f, true, "easeOutBack");
            return FadeIn(this, 0.3f);
        }

        protected override void Layout()
        {
            base.Layout();
            // Centred on the stage.
            x = LayoutUtils.STAGE_W / 2f;
            y = LayoutUtils.STAGE_H / 2f;
        }

        /// <summary>
        /// The panel's sound as it shows; the panels that have their own override it.
        /// </summary>
        protected virtual void PlayShowSE()
        {
            AudioManager.PlayAudioEvent("sfx_sys066_s");
        }

        /// <summary>
        /// Makes the asset's OK button (by default "ok_btn"); its tap runs the given callback, or
        /// the panel's own when none is given.
        /// </summary>
        protected void AddOKButton(string name = null, Action callback = null)
        {
            DestroyOKButton();
            var btn_mc = AsMovieClip(mAsset_mc, string.IsNullOrEmpty(name) ? OK_BUTTON_NAME : name);
            mOKButton = new UIShiftDownButton(btn_mc, sender => {
                var action = callback ?? mOKCallback;
                if (action != null) {
                    action();
                }
            });
        }

        private void DestroyOKButton()
        {
            if (mOKButton != null) {
                mOKButton.Destroy();
                mOKButton = null;
            }
        }
    }
}
