/*
 * Base view for one gacha plate: it holds the gacha model and an int callback, and subclasses
 * build on its asset, banner and footer helpers. AddChildren places the clip from the overridable
 * CreateAsset and looks up the container, banner base and footer clips. LoadSlideBanners,
 * AddFooterMessage and the footer buttons all depend on those clips, so a subclass has to call
 * AddChildren first. The constructor does not call AddChildren, so each subclass constructor does.
 * Destroy clears the callback, destroys any buttons and the slide banner, then calls the base
 * Destroy.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

	public class AbstractGachaPlateView : AppDisplayObjectContainer , IGachaPlateView {

		protected ImmutableGachaModel mGacha;
		protected Action<int> mSelectedCallback;

		protected MovieClip mContainer_mc;
		protected MovieClip mBannerBase_mc;
        protected MovieClip mFooter_mc;

        protected UIShiftDownButton mButton_1;
        protected UIShiftDownButton mButton_2;

		protected SlideBanner mSlideBanner_mc;

        public AbstractGachaPlateView (ImmutableGachaModel gacha, Action<int> selectedCallback) {
			mGacha = gacha;
            mSelectedCallback = selectedCallback;
		}

		public override void Destroy() {
			mSelectedCallback = null;
            DestroyButtons();
			if (mSlideBanner_mc != null) {
				mSlideBanner_mc.Destroy();
				mSlideBanner_mc = null;
			}			
			base.Destroy();
		}

		protected virtual MovieClip CreateAsset() {
			return LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewPremium");
		}

		protected virtual void AddChildren() {
			AddAsset(CreateAsset());
			mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");
			mBannerBase_mc = AsMovieClip(mContainer_mc, "bannerBase_mc");
            mFooter_mc = AsMovieClip(mContainer_mc, "footer_mc");
        }

        /// <summary>
        /// Wires a footer clip as a button whose click passes times to the callback. The field is
        /// read at click time, not when the button is made. The caller owns the returned button,
        /// and DestroyButtons only releases what is stored in mButton_1 or mButton_2.
        /// </summary>
        protected UIShiftDownButton InitButtonAt(MovieClip mc, int times, int price, bool highlight, bool available, NumberStyle style) {
            var btn = new UIShiftDownButton(mc, delegate (UIButton sender) {
				mSelectedCallback(times);
			});
			btn.EnabledFrame = false;
			btn.Enabled = available;
            // A price of -1 means a bare button with no highlight and no price label. Enabled
            // still follows available.
            if (price == -1) {
                return btn;
            }
            if (highlight) {
				btn.GenerateHighlight();
            }
			BitmapFontDisplay num = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1);
			// A price of 300 shows "x 300", right-aligned at x 435 inside the button clip.
			num.String = "x " + price;
			num.x = 435;
			num.y = 133;
			num.Size = 40;
			mc.addChild(num);
            return btn;
        }

		/// <summary>
		/// With no banner URLs the layout is left unchanged. Otherwise, for 985x285, the banner
		/// base becomes 285 tall, the footer moves to bannerBase.y + 285, and Load gets (492.5,
		/// 142.5).
		/// </summary>
		protected void LoadSlideBanners(float width = 985, float height = 570) {
			if (mGacha.BannerURLs == null) {
				return;
			}
			Vector2 size = new Vector2(width, height);
			mBannerBase_mc.height = size.y;
			mFooter_mc.y = mBannerBase_mc.y + mBannerBase_mc.height;
			mSlideBanner_mc = new SlideBanner(mGacha.BannerURLs, size);
			mSlideBanner_mc.x = 15;
			mSlideBanner_mc.y = mBannerBase_mc.y;
			mSlideBanner_mc.Load(size.x * 0.5f, size.y * 0.5f);
			mContainer_mc.addChild(mSlideBanner_mc);
		}

		protected void AddFooterMessage(Color color, float y = 33) {
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 30, TextFieldAlign.LEFT, false, 1.2f);
			var message_txt = ReversidText.CreateField(format);
            mFooter_mc.addChild(message_txt);
            // The label string is passed with ToTime, and DateTimeUtils builds the duration text
            // from them.
            message_txt.text = DateTimeUtils.CreateDurationText(mGacha.ToTime, "開放時間");
            message_txt.x = 35;
            message_txt.y = y;
		}

        private void DestroyButtons() {
            if (mButton_1 != null) {
                mButton_1.Destroy();
                mButton_1 = null;
            }
            if (mButton_2 != null) {
                mButton_2.Destroy();
                mButton_2 = null;
            }
        }
	}
}
