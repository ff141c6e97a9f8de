/*
 * Runs a two-step welcome panel. The first OK swaps the welcome asset for the gacha asset and
 * shows the panel again, and the OK button on the gacha page is added without an extra action.
 * IsGachaState stops the swap from repeating and selects which show sound plays.
 */
using System;
using UnityEngine;

using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views {
    
    public class LiliaNavWelcomePanelView : AbstractLiliaNavPanelView {

        public bool IsGachaState { get; private set; }

        public LiliaNavWelcomePanelView(Action okCallback)
            : base(okCallback)
        {
            AddWelcomPanelView();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void ShowGacha()
        {
            // Once in gacha state, further calls do nothing, so the asset is never reloaded.
            if (IsGachaState)
                return;

            IsGachaState = true;
            AddWelcomeGachaView();
            Layout();
            Show();
        }

        //
        // Protected methods
        //
        protected override void Layout()
        {
            base.Layout();
        }

        protected override void PlayShowSE()
        {
            string ev = (IsGachaState) ? "sfx_sys066_2" : "sfx_sys066_s";
            AudioManager.PlayAudioEvent(ev);
        }

        //
        // Private methods
        //
        private void AddWelcomPanelView()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavWelcomePanelView"));
            // The extra action passed here calls ShowGacha, which turns the first OK into the
            // switch to the gacha page.
            AddOKButton(null, () => {
                ShowGacha();
            });
        }

        private void AddWelcomeGachaView()
        {
            if (mAsset_mc != null)
            {
                // The old asset is removed and cleared before AddAsset, so the gacha asset
                // replaces it instead of stacking on top.
                removeChild(mAsset_mc);
                mAsset_mc = null;
            }
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavWelcomeGachaPanelView"));
            AddOKButton();
        }
    }
}
