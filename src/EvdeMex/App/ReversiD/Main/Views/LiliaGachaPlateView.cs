/*
 * Plate for Lilia gachas with a single pull button and a 985x346 slide banner. Its AddChildren
 * replaces the base version entirely and never looks up the container, banner base or footer
 * clips. Those stay null, so the base LoadSlideBanners and AddFooterMessage cannot be used here.
 * Destroy releases the banner and the button, then calls the base Destroy.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
	
    public class LiliaGachaPlateView : AbstractGachaPlateView {
        private Action mDetailCallback;
		private UIShiftDownButton mExecButton;
		private SlideBanner mBanner_mc;

        public LiliaGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback) : base(gacha, selectedCallback) {
            AddChildren();
        }

        public override void Destroy() {
			if (mBanner_mc != null) {
				mBanner_mc.Destroy();
				mBanner_mc = null;
			}
			if (mExecButton != null) {
				mExecButton.Destroy();
				mExecButton = null;
			}
            base.Destroy();
        }

        protected override void AddChildren() {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewLilia"));
            InitPlate();
			LoadBanners();
        }

		private void InitPlate() {
			var btn = AsMovieClip(mAsset_mc, "exec_btn");
			mExecButton = new UIShiftDownButton(btn, delegate (UIButton sender) {
				// Always requests exactly one pull.
				mSelectedCallback(1);
            });
		}

		/// <summary>
		/// With no URLs there is no banner. Otherwise the banner is added at (15, 0) inside base_mc
		/// and loaded at its center, (492.5, 173).
		/// </summary>
		private void LoadBanners(){
			if (mGacha.BannerURLs != null) {
                Vector2 size = new Vector2(985, 346);
                MovieClip baseMc = AsMovieClip(mAsset_mc, "base_mc");
                mBanner_mc = new SlideBanner(mGacha.BannerURLs, size);
                mBanner_mc.x = 15;
                mBanner_mc.y = 0;
				mBanner_mc.Load (size.x * 0.5f, size.y * 0.5f);
                baseMc.addChild(mBanner_mc);
            }
		}
    }
}
