/*
 * Drives the gacha top screen. On Appear it runs a chain of coroutines under a main-scene lock: on
 * the first run it checks assets, login bonus and news, loads SWF bundles, handles the first-play
 * shortcut and then fetches the gacha list; after a run has completed, only the list is fetched
 * again. The completion callback unlocks the scene, reconnects PvP and builds GachaTopView. The
 * view's callbacks route each draw through ExecGacha. ExecGacha disconnects PvP, then validates
 * and confirms the draw by currency type before pushing a Premium, Gold or EventCoin controller.
 * Every decline path calls ConnectPvP again.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class GachaTopViewController : AppViewController
	{
		/// <summary>
		/// Decides whether StartAppearTask runs the full appear chain or only the list refresh.
		/// FailGacha sets it back to false for the invalid-class error.
		/// </summary>
		private bool mIsCompletedAppearTask;

		private MutableGachaListModel mGachaList;
		private EventCoinModel mCurrentEventCoin;

		private GachaTopView mTopView_mc;

		public GachaTopViewController(AppDisplayObjectContainer container) : base(container)
		{
			this.Content = global::Content.GACHA_TOP;
			Title = "\u8f49\u86cb";

			// Subscribed here and removed in Destroy; OnUserDataUpdated relies on mGachaList
			// having been filled.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			// While the first draw is still required, the navigation bar and tab bar are hidden,
			// which matches ProfileHeaderHidden.
			if (FirstPlayHelper.RequiredFirstGacha)
			{
				NavigationController.NavigationBar.Hidden = true;
				TabBarController.TabBar.Hidden = true;
			}

			this.ReadyToContent();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			this.RemoveTopView();
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

			this.RemoveTopView();

			base.Destroy();
		}

		public override bool ProfileHeaderHidden ()
		{
			return FirstPlayHelper.RequiredFirstGacha;
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.GACHA;
		}

		// 非同期初期化前セットアップ
		private void ReadyToContent()
		{
			this.StartAppearTask(() =>
				{
					MainScene.Instance.Unlock();

					this.ConnectPvP ();

				// ガチャ開催中かどうか
				if (!this.mGachaList.Status.IsMaintenance && this.mGachaList.IsEmpty)
					{
						Alert.Create(CameraHelper.AlertLayer, "\u8f49\u86cb", "現在ガチャが開催されていません。マスター設定を確認してください。", (System.Action<IAlert, int>)null, "關閉");
						return;
					}
					this.AddTopView();

					this.ShowLiliaNavPanelIfRequired(LiliaStatusBit.LILIA_GACHA);
				});
		}
		private void Retry()
		{
			// The running chain is stopped before ReadyToContent starts a new one. ReadyToContent
			// takes the lock again through StartAppearTask.
			this.StopAppearTask();
			this.ReadyToContent();
		}

		private void StartAppearTask(System.Action completeCallback)
		{
			// The lock taken here is released by the completion callback in ReadyToContent, or by
			// the error branch of RetrieveGachaList.
			MainScene.Instance.Lock(true);
			this.StopAppearTask();

			// 軽量なアップデートにする
			if (this.mIsCompletedAppearTask)
			{
				this.RunAppearTask(this.CreateUpdateTask(completeCallback));
			}
			else
			{
				this.RunAppearTask(this.CreateAppearTask(completeCallback));
			}
		}

		private IEnumerator[] CreateAppearTask(System.Action completeCallback)
		{
			return new []
			{
				this.CheckAssetLastModified(),
				this.CheckLoginBonus(),
			this.CheckNews(LiliaNavHelper.IsCompletedAt(LiliaStatusBit.LILIA_GACHA)),
				this.LoadSwfBundles (
					LinkageSWF.GACHA,
					LinkageSWF.SHOP,
					LinkageSWF.CHARACTER,
					LinkageSWF.GACHA_BINGO,
					FirstPlayHelper.RequiredFirstGacha ? LinkageSWF.FIRST_PLAY : null
				),
				Routine.Func (() =>
					{
						// In the first-play case, a local first-play list replaces the server
						// list. The first entry is pushed for one draw with no confirmation, and
						// then StopAppearTask is called from inside the running sequence.
						if (FirstPlayHelper.RequiredFirstGacha)
						{
							this.mGachaList = ImmutableGachaListModel.CreateFirstPlayGachaList ();
							this.PushPremiumViewController(this.mGachaList[0], 1, false);
							this.StopAppearTask();
						}
					}),
				this.RetrieveGachaList(),
				Routine.Func (() =>
					{
						this.mIsCompletedAppearTask = true;
						completeCallback();
					})
			};
		}
		private IEnumerator[] CreateUpdateTask(System.Action completeCallback)
		{
			return new []
			{
				this.RetrieveGachaList(),
				Routine.Func (() =>
					{
						this.mIsCompletedAppearTask = true;
						completeCallback();
					})
			};
		}

		// ガチャ情報を再取得する
		private IEnumerator RetrieveGachaList()
		{
			bool retrieving = true;
			GachaListAPICache apiCache = new GachaListAPICache();
			// On success, the callback stores the list, derives the current event coin from the
			// server clock and clears the wait flag. On error it unlocks the scene and shows an
			// API error alert whose handler calls Retry; the flag is left set, so the loop below
			// keeps yielding.
			apiCache.Retrieve((list) =>
				{
					mGachaList = list;
					mCurrentEventCoin = mGachaList.GetCurrentEventCoin(APIClock.Instance.Now);
					retrieving = false;
				}, (APIError apiError) =>
				{
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
						{
							this.Retry();
						}, "關閉");
				}
			);
			while (retrieving)
			{
				yield return null;
			}
		}


		private void AddTopView()
		{
			// Any existing view is removed first, so at most one GachaTopView is ever attached.
			this.RemoveTopView();

			this.mTopView_mc = new GachaTopView
				(
					mGachaList,
					mCurrentEventCoin,
					(gacha, times) =>
				{
					this.ExecGacha(gacha, times);
				},
					(gacha) =>
				{
					this.PresentDetailViewController(gacha);
				},
					(gacha) =>
				{
					this.ShowBingoStatus(gacha);
				},
					() =>
				{
					this.PresentLawViewController();
				}
				);
			this.mView_mc.addChild(this.mTopView_mc);
			this.mTopView_mc.SetHeaderButtonCallbacks(() =>
				{
					this.PresentModalPurchaseController(false, true);
				}
				, () =>
					{
						// After the box-slot purchase flow finishes, PvP is reconnected whatever
						// the success value is.
						this.UseAddMaxBoxSlot(null, (success) =>
						{
							this.ConnectPvP();
						});
					}
			);

			this.UpdateStartPieceSaleDisplay();

		}
		private void UpdateStartPieceSaleDisplay()
		{
			// Guards calls made before the view exists or after it has been removed, such as calls
			// from OnUserDataUpdated.
			if (this.mTopView_mc == null)
			{
				return;
			}
			this.mTopView_mc.UpdateStarPieceSaleEnabled();
		}
		private void RemoveTopView()
		{
			if (this.mTopView_mc != null)
			{
				this.mTopView_mc.Destroy();
				this.mView_mc.removeChild(this.mTopView_mc);
				this.mTopView_mc = null;
			}
		}

		private void ExecGacha(ImmutableGachaModel gacha, int times)
		{
			// 通信接続解除
			DisconnectPvP();
			switch(gacha.Type)
			{
				case GachaType.PREMIUM:
				this.PushPremiumViewController(gacha, times, true);
				break;
				case GachaType.GOLD:
				case GachaType.BONUSGOLD:
				this.PushGoldViewController(gacha, times);
				break;
				case GachaType.EVENTCOIN:
				this.PushEventCoinViewController(gacha, times);
				break;
			}
		}

		private void PresentDetailViewController(ImmutableGachaModel gache)
		{
			this.PresentModalWebViewController (
				CameraHelper.ModalLayer, 
				global::Content.WEBVIEW_GACHA_DETAIL,
				gache.DescriptionURL
			);
		}

		private void PresentLawViewController()
		{
			this.PresentModalWebViewController (
				CameraHelper.ModalLayer, 
				global::Content.WEBVIEW_LAW
			);
		}

		private void ShowBingoStatus(ImmutableGachaModel gacha)
		{
			// Lock操作
			MainScene.Instance.Lock(true);
			var api = new GachaBingoStatusAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, result) =>
			{
				MainScene.Instance.Unlock();
				var controller = new GachaBingoViewController(CameraHelper.ModalLayer, result);
				controller.Appear(true);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				this.FailGacha(apiError);
			});
			api.Send(gacha.Id);
		}

		private void PushPremiumViewController(ImmutableGachaModel gacha, int times, bool confirm)
		{
			// ガチャが引ける状態かどうか
			if (!ValidatePremiumGacha(gacha, times))
			{
				return;
			}

			if (confirm)
			{
				ConfirmPremiumGacha(gacha.IsLiliaGacha, gacha.GetRequiredStarPiece(times), (isPositive) =>
					{
						if(isPositive)
				{
					// After the player agrees, this method calls itself with confirm set to false,
					// which validates again and then pushes the controller.
					this.PushPremiumViewController(gacha, times, false);
				}
				else
				{
					this.ConnectPvP();
				}
					});
				return;
			}

			var controller = new PremiumViewController(mContainer_mc, gacha, times, this.FailGacha);
			// Clears the cached gacha list and item list entries before the draw screen is pushed.
			this.ClearAPICaches();
			this.NavigationController.PushViewController(controller);
		}

		private void PushEventCoinViewController(ImmutableGachaModel gacha, int times)
		{
			// ガチャが引ける状態かどうか
			if (!ValidateEventCoinGacha(gacha, times))
			{
				return;
			}

			ConfirmEventCoinGacha(mCurrentEventCoin.CoinName, gacha.GetRequiredStarPiece(times),
				(isPositive) =>
			{
				if (isPositive)
				{
					var controller = new EventCoinGachaViewController(mContainer_mc, gacha, times, this.FailGacha);
					this.ClearAPICaches();
					this.NavigationController.PushViewController(controller);
				}
				else
				{
					this.ConnectPvP();
				}
			}
				);
		}

		private void PushGoldViewController(ImmutableGachaModel gacha, int times)
		{
			// ガチャが引ける状態かどうか
			if (!ValidateGoldGacha(gacha, times))
			{
				return;
			}

			ConfirmGoldGacha(gacha.GetRequiredGold(times), (isPositive) =>
				{
					if (isPositive)
				{
					var controller = new GoldViewController(mContainer_mc, gacha, times, this.FailGacha);
					this.ClearAPICaches();
					this.NavigationController.PushViewController(controller);
				}
				else
				{
					this.ConnectPvP();
				}
				});
		}

		private void FailGacha(APIError apiError)
		{
			// For the invalid-class error, the next appear runs the full chain instead of the
			// light update. Every error then pops to the top controller.
			if (apiError.Status == APIStatus.ERRORS_GACHA_INVALIDCLASS)
			{
				this.mIsCompletedAppearTask = false;
			}
			this.NavigationController.PopToTopViewController();
		}

		private void ClearAPICaches()
		{
			APICacheTable.Unset("GACHA_LIST");
			APICacheTable.Unset("VC_ITEM_LIST");
		}

		private void ConfirmPremiumGacha(bool isLiliaGacha, int requireStarPieces, System.Action<bool> callback)
		{
			AlertsFactory.CreateConfirmPremiumGacha(CameraHelper.AlertLayer, isLiliaGacha, requireStarPieces, (alert, index) =>
				{
				// Positive
					callback(alert.IsSelectPositive);
				});
		}

		private void ConfirmEventCoinGacha(string eventCoinName, int requireEventCoin, System.Action<bool> callback)
		{
			AlertsFactory.CreateConfirmEventCoinGacha(CameraHelper.AlertLayer, eventCoinName, requireEventCoin, (alert, index) =>
				{
				// Positive
					callback(alert.IsSelectPositive);
				});
		}

		private void ConfirmGoldGacha(int requireStarPieces, System.Action<bool> callback)
		{
			AlertsFactory.CreateConfirmGoldGacha(CameraHelper.AlertLayer, requireStarPieces, (alert, index) =>
				{
				// Positive
					callback(alert.IsSelectPositive);
				});
		}

		// プレミアム引ける状態かどうか
		private bool ValidatePremiumGacha(ImmutableGachaModel gacha, int times)
		{
			if (FirstPlayHelper.RequiredFirstGacha)
			{
				return true;
			}

			var requireStarPiece = gacha.GetRequiredStarPiece(times);

			// 夢パックの場合
			if (gacha.PremiumType == GachaPremiumType.DreamPack && !gacha.AvailableGacha(1))
			{
				var resetTime_str = DateTimeUtils.ToJapaneaseDateTime(gacha.ResetTime);
				
				// Shifts hours so that midnight shows as 24. Hour 0 gives (0+23)%24+1 = 24, and
				// hour 13 gives (13+23)%24+1 = 13, so 00:30 is shown as 24:30.
				var hour = (resetTime_str.Hour + 23) % 24 + 1;
				var min = resetTime_str.Minute;
				var text = string.Format("{0:00}:{1:00}", hour, min);
				AlertsFactory.CreateGachaLimitError(CameraHelper.AlertLayer, text);
				return false;
			}

			var errorReason = GachaValidator.ValidatePremium(requireStarPiece);
			switch(errorReason)
			{
				case GachaDisableReason.MAX_BOX_SLOT:
				// A full box shows a confirmation. On success the draw restarts with confirmation
				// still required; otherwise PvP is reconnected. Either way this method returns
				// false immediately.
				this.ConfirmMaxBoxSlot(success => 
				{
					if (success)
					{
						this.PushPremiumViewController(gacha, times, true);
					}
					else
					{
						this.ConnectPvP();
					}
				});
				break;
				case GachaDisableReason.SHORT_STARPIECE:
				// The shortfall is the required amount minus the user's VC. For example, a cost of
				// 50 with 30 held shows 20.
				var shortStarPiece = requireStarPiece - UserManager.Instance.User.VC;
				AlertsFactory.CreateShortStarPiece(CameraHelper.AlertLayer, shortStarPiece, (alert, index) =>
					{
						if (alert.IsSelectPositive)
					{
						this.PresentModalPurchaseController();
					}
					else
					{
						this.ConnectPvP();
					}
					});
				break;
			}
			// Only OK allows the caller to continue. Reasons not handled in the switch return
			// false with no alert.
			return errorReason == GachaDisableReason.OK;
		}

		// イベントコインのガチャで引ける状態かどうか
		private bool ValidateEventCoinGacha(ImmutableGachaModel gacha, int times)
		{
			var requireStarPiece = gacha.GetRequiredStarPiece(times);
			// The balance checked is the current event coin's EventCoin value, not the user's star
			// pieces.
			var errorReason = GachaValidator.ValidateEventCoin(requireStarPiece, mCurrentEventCoin.EventCoin);
			switch(errorReason)
			{
				case GachaDisableReason.MAX_BOX_SLOT:
				this.ConfirmMaxBoxSlot(success => 
				{
					if (success)
					{
						this.PushEventCoinViewController(gacha, times);
					}
					else
					{
						this.ConnectPvP();
					}
				});
				break;
				case GachaDisableReason.SHORT_EVENTCOIN:
			AlertsFactory.CreateShortEventCoinGacha(CameraHelper.AlertLayer, mCurrentEventCoin.CoinName, (alert, index) => this.ConnectPvP());
				break;
			}
			return errorReason == GachaDisableReason.OK;
		}

		// ゴールドガチャで引ける状態かどうか
		private bool ValidateGoldGacha(ImmutableGachaModel gacha, int times)
		{
			var requireGold = gacha.GetRequiredGold(times);
			var errorReason = GachaValidator.ValidateGold(requireGold);
			switch(errorReason)
			{
				case GachaDisableReason.MAX_BOX_SLOT:
				this.ConfirmMaxBoxSlot(success => 
				{
					if (success)
					{
						this.PushGoldViewController(gacha, times);
					}
					else
					{
						this.ConnectPvP();
					}
				});
				break;
				case GachaDisableReason.SHORT_GOLD:
				// Needing 500 gold while holding 320 shows a shortfall of 180.
				var shortGold = requireGold - UserManager.Instance.User.Gold;
				AlertsFactory.CreateShortGold(CameraHelper.AlertLayer, shortGold, (alert, index) =>
					{
						// PvP is reconnected whichever button is pressed. The positive button also
						// switches to the card box tab's sale content.
						ConnectPvP();
					
						// ヒートはYESでカード箱に飛ぶ
						if (alert.IsSelectPositive)
					{
						TabBarController.Select(TabContent.CARD_BOX, global::Content.CARD_BOX_SALE);
					}
				});
				break;
			}
			return errorReason == GachaDisableReason.OK;
		}

		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			// Only purchase sync data triggers a refresh. The caches are cleared, the list takes
			// the new sale list, and the sale display updates if the view exists.
			if (args.PurchaseSyncData != null)
			{
				// PurchaseSaleListをクリア
				this.ClearAPICaches();

				ImmutablePurchaseSaleListModel purchaseSaleList = args.PurchaseSyncData.NewSaleList;
				this.mGachaList.ChangePurchaseSaleList(purchaseSaleList);

				UpdateStartPieceSaleDisplay();
			}
		}
	}
}
