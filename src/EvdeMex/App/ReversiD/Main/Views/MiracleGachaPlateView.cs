/*
 * Plate for miracle gachas that reuses PremiumGachaPlateView with its own asset and replaces the
 * footer buttons. It adds three buttons with no price label, and each passes its index 0, 1 or 2
 * to the callback in place of a pull count. GachaTopView maps that index into its list of miracle
 * gachas. The buttons are kept in mButtons and destroyed before the base teardown.
 */
using System.Collections.Generic;
using System;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
	public class MiracleGachaPlateView : PremiumGachaPlateView {
		/// <summary>
		/// Field initializers run before the base constructor, so the list already exists if that
		/// constructor calls InitFooterButtons.
		/// </summary>
		private List<UIShiftDownButton> mButtons = new List<UIShiftDownButton>();

		public MiracleGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback, Action selectBingoCallback) : base(gacha, selectedCallback, detailCallback, selectBingoCallback) {}

		public override void Destroy() {
			foreach (UIShiftDownButton btn in mButtons) {
				btn.Destroy();
			}
			mButtons.Clear();
            base.Destroy();
        }

        protected override MovieClip CreateAsset() {
			return LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewMiracle");
		}

		protected override void InitFooterButtons(NumberStyle priceStyle, NumberStyle salePriceStyle) {
            List<string> btnNames = new List<string> { "exec_god_btn", "exec_demon_btn", "exec_dragon_btn" };

			for (int i = 0; i < btnNames.Count; i++) {
                var btn = AsMovieClip(mFooter_mc, btnNames[i]);
				// Price -1 skips the highlight and price label, and available is true, so every
				// button is enabled. The loop index i is what the callback receives.
				var exec = InitButtonAt (btn, i, -1, false, true, NumberStyle.SKYBLUE100);
				mButtons.Add(exec);
			}
		}
	}
}
