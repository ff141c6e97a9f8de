/*
 * Shows a single explanation panel for one status bit, using an asset chosen by the bit's display
 * order, with only an OK button and its own show sound.
 */
using System;
using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class LiliaNavPanelView : AbstractLiliaNavPanelView {

        private LiliaStatusBit mBit;

        public LiliaNavPanelView(LiliaStatusBit bit, Action okCallback)
            : base(okCallback)
        {
            mBit = bit;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void PlayShowSE()
        {
            AudioManager.PlayAudioEvent("sfx_sys066_2");
        }

        private void AddChildren()
        {
            // Asset suffixes are one higher than the display order, so order 0 loads
            // "LiliaNavPanelView_1".
            int idx = LiliaNavHelper.GetDisplayOrder(mBit) + 1;
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavPanelView_" + idx));
            AddOKButton();
        }
    }
}
