/*
 * Builds the scrolling gacha shop top list and routes taps on each plate back to the caller. The
 * constructor stores the list model, the current event coin and the callbacks, then calls
 * AddChildren. AddScrollItems stacks a miracle plate, a countdown plate, one plate per listed
 * gacha and the law button, then scales and centers the column. Plate callbacks go through
 * SelectGacha, SelectDetail and SelectBingoBanner, which forward to the stored callbacks only when
 * those are non-null. Destroy removes the plates and the law button before the base teardown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

	public class GachaTopView : GachaShopTopViewBase {
		/// <summary>
		/// Width of the plate column in unscaled asset units. It is used to center the scaled
		/// column and to center the law button within it.
		/// </summary>
		private const float PSD_PLATES_WIDTH = 1017;

		private ImmutableGachaListModel mGachaList;
		private IEventCoin mCurrentEventCoin;

        private Action<ImmutableGachaModel, int> mSelectGachaCallback;
        private Action<ImmutableGachaModel> mDetailGachaCallback;
		private Action<ImmutableGachaModel> mBingoBannerCallback;
		private Action mLawCallback;

		private UIShiftDownButton mLawButton;
		private List<AppDisplayObjectContainer> mPlates;

		/// <summary>
		/// All fields are assigned before AddChildren, so anything built during it can read them,
		/// such as mCurrentEventCoin.
		/// </summary>
		public GachaTopView(ImmutableGachaListModel gachaList, IEventCoin currentEventCoin, Action<ImmutableGachaModel, int> selecteGachaCallback, Action<ImmutableGachaModel> detailGachaCallback, Action<ImmutableGachaModel> bingoBannerCallback, Action lawCallback) : base(gachaList.PurchaseSaleList, gachaList.VCItemList) {
			this.mGachaList = gachaList;
			this.mCurrentEventCoin = currentEventCoin;
            this.mSelectGachaCallback = selecteGachaCallback;
            this.mDetailGachaCallback = detailGachaCallback;
			this.mBingoBannerCallback = bingoBannerCallback;
			this.mLawCallback = lawCallback;
			this.mStatus = gachaList.Status;
            AddChildren();
		}

		public override void Destroy() {
            RemoveGachaPlates();
            mDetailGachaCallback = null;
            mSelectGachaCallback = null;
			mLawCallback = null;
			if (mLawButton != null) {
				mLawButton.Destroy();
				mLawButton = null;
			}
            base.Destroy();
        }

		protected override void Layout() {
			base.Layout();
		}

        protected override void AddScrollItems() {
            base.AddScrollItems();

            // Plates stack in the order they are added, so the miracle plate sits first and the
            // countdown plate second. Each helper may return null, and AddGachaPlate skips null.
            mPlates = new List<AppDisplayObjectContainer>();
			MiracleGachaPlateView miraclePlate = CreateMiraclePlate(mGachaList.GetMiracleGachas());
			AddGachaPlate(miraclePlate);
            CountdownGachaPlateView countdownPlate = CreateCountdownPlate(mGachaList.GetCountdownGachas());
            AddGachaPlate(countdownPlate);
            // Every gacha in the list is tried. CreateGachaPlate yields null for special gachas
            // and for unmatched types, so those add nothing.
            foreach (ImmutableGachaModel gacha in mGachaList) {
                AppDisplayObjectContainer plate = CreateGachaPlate(gacha);
                AddGachaPlate(plate);
            }
			AddLawButton();

			// The column is scaled first and then centered. With a width of 1080 and a scale of
			// 0.9, x = (1080 - 915.3) * 0.5 = 82.35.
			Scale(mScrollItem_mc, mResizedScale);
			mScrollItem_mc.x = (mResizedRect.width - PSD_PLATES_WIDTH * mResizedScale) * 0.5f;
        }
        /// <summary>
        /// The checks run in priority order: IsSpecialGacha wins even over IsLiliaGacha, and only
        /// then does Type pick the plate class.
        /// </summary>
        private AppDisplayObjectContainer CreateGachaPlate(ImmutableGachaModel gacha) {
            AppDisplayObjectContainer plate = null;
			if (gacha.IsSpecialGacha) {
				plate = null;
			} else if (gacha.IsLiliaGacha) {
				plate = CreateLiliaPlate(gacha);
            } else if (gacha.Type == GachaType.PREMIUM) {
                plate = CreatePremiumPlate(gacha);
            } else if (gacha.Type == GachaType.GOLD) {
                plate = CreateGoldPlate(gacha);
            } else if (gacha.Type == GachaType.BONUSGOLD) {
                plate = CreateBonusGoldPlate(gacha);
            } else if (gacha.Type == GachaType.EVENTCOIN) {
				plate = CreateEventCoinPlate(gacha);
			}
            return plate;
        }

		private void AddGachaPlate(AppDisplayObjectContainer plate_mc) {
			if (plate_mc == null) {
				return;
			}
            // The first plate gets no gap, and later plates sit 30 * MIN_SCALE below the current
            // content height. That height includes whatever base.AddScrollItems added.
            float space = (mPlates.Count == 0 ? 0 : 30 * LayoutUtils.MIN_SCALE);
			plate_mc.y = mScrollItem_mc.height + space;
            mScrollItem_mc.addChild(plate_mc);
            mPlates.Add(plate_mc);
		}

		private LiliaGachaPlateView CreateLiliaPlate(ImmutableGachaModel gacha) {
			var plate = new LiliaGachaPlateView(gacha, delegate (int times) {
				SelectGacha (gacha, times);
			});
			return plate;
		}

		private PremiumGachaPlateView CreatePremiumPlate(ImmutableGachaModel gacha) {
			var plate = new PremiumGachaPlateView(gacha, delegate(int times) {
                SelectGacha(gacha, times);
            }, delegate () {
				SelectDetail(gacha);
			}, delegate() {
				SelectBingoBanner (gacha);
			});
			return plate;
		}

		private CountdownGachaPlateView CreateCountdownPlate(List<ImmutableGachaModel> gachas) {
			if (gachas == null || gachas.Count == 0) {
				return null;
			}
			// Only the first countdown gacha gets a plate.
			ImmutableGachaModel gacha = gachas[0];
			var plate = new CountdownGachaPlateView(gacha, delegate(int times) {
                SelectGacha(gacha, times);
			}, delegate() {
				SelectDetail(gacha);
			}, delegate() {
				SelectBingoBanner(gacha);
			});
            return plate;
        }

		private MiracleGachaPlateView CreateMiraclePlate(List<ImmutableGachaModel> gachas) {
			if (gachas == null || gachas.Count == 0) {
				return null;
			}
			// The plate reports a button index, so index i selects gachas[i] with times fixed at
			// 1. Detail and bingo always use gachas[0].
			var plate = new MiracleGachaPlateView(gachas[0], delegate(int selectedIndex) {
				ImmutableGachaModel gacha = gachas[selectedIndex];
				SelectGacha(gacha, 1);
			}, delegate () {
					SelectDetail (gachas [0]);
			}, delegate() {
				SelectBingoBanner(gachas[0]);
			});
			return plate;
		}

        private GoldGachaPlateView CreateGoldPlate(ImmutableGachaModel gacha) {
            var plate = new GoldGachaPlateView(gacha, delegate(int times) {
                SelectGacha(gacha, times);
            });
            return plate;
        }

        private BonusGoldGachaPlateView CreateBonusGoldPlate(ImmutableGachaModel gacha) {
            var plate = new BonusGoldGachaPlateView(gacha, delegate(int times) {
                SelectGacha(gacha, times);
            });
            return plate;
        }

        private EventCoinGachaPlateView CreateEventCoinPlate(ImmutableGachaModel gacha) {
			// An event coin plate is built only when the current coin's id matches the gacha's id.
			// Otherwise that gacha is skipped.
			if (mCurrentEventCoin == null || mCurrentEventCoin.EventCoinId != gacha.EventCoinId) {
				return null;
			}
            var plate = new EventCoinGachaPlateView(gacha, mCurrentEventCoin, delegate(int times) {
                SelectGacha(gacha, times);
            }, delegate() {
                SelectDetail(gacha);
            });
            return plate;
        }

        /// <summary>
        /// The null check lets Destroy run before AddScrollItems or a second time. Setting mPlates
        /// to null afterwards keeps the plates from being destroyed twice.
        /// </summary>
        private void RemoveGachaPlates() {
			if (mPlates != null) {
				foreach (AppDisplayObjectContainer plate in mPlates) {
					plate.Destroy();
				}
				mPlates = null;
			}
        }

		private void AddLawButton() {
			MovieClip btn = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewLawButton");
			btn.x = (PSD_PLATES_WIDTH - btn.width) * 0.5f;
			// The button goes 50 * mResizedScale below the unscaled content, because Scale is
			// applied only after this method returns.
			btn.y = mScrollItem_mc.height + 50 * mResizedScale;
			mScrollItem_mc.addChild(btn);
			mLawButton = new UIShiftDownButton(btn, delegate(UIButton sender) {
                mLawCallback();
            }, null);

		}

        /// <summary>
        /// These forwarders do nothing once Destroy has cleared the callback, so a late tap is
        /// ignored.
        /// </summary>
        private void SelectGacha(ImmutableGachaModel gacha, int times) {
            if (mSelectGachaCallback != null) {
                mSelectGachaCallback(gacha, times);
            }
        }

        private void SelectDetail(ImmutableGachaModel gacha) {
            if (mDetailGachaCallback != null) {
                mDetailGachaCallback(gacha);
            }
        }

		private void SelectBingoBanner(ImmutableGachaModel gacha) {
			if (mBingoBannerCallback != null) {
				mBingoBannerCallback(gacha);
			}
		}
    }
}
