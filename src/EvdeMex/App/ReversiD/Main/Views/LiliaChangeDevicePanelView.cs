using System;
using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

    /// <summary>
    /// Lilia's panel telling how to move the account to another device; the incentive note shows
    /// only while the change-device incentive can still be had.
    /// </summary>
    public class LiliaChangeDevicePanelView : AbstractLiliaNavPanelView {

        private bool mAvailableIncentive;

        public LiliaChangeDevicePanelView(bool availableIncentive, Action okCallback)
            : base(okCallback)
        {
            mAvailableIncentive = availableIncentive;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void PlayShowSE()
        {
            AudioManager.PlayAudioEvent("sfx_sys066_s");
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaChangeDevicePanelView"));
            var incentive_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "incentive_mc");
            incentive_mc.visible = mAvailableIncentive;
            AddOKButton();
        }
    }
}
