/*
 * Top page of the shop: it shows coin counts, sale packs and entries that push the sub-shop
 * controllers. The first appear runs the full task (asset check, login bonus, news, SWF bundles,
 * shop status, then views); once views have been built, later appears only refetch shop status. It
 * subscribes to user data updates to refresh coin counts and the sale list and unsubscribes in
 * Destroy. The scroll position is saved on Disappear and restored when the view is rebuilt.
 */
using System;
using System.Collections;
using HttpStatusCode = System.Net.HttpStatusCode;

using pumpkin.display;
using pumpkin.events;


using UnityEngine;
using UnityEngine.Profiling;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ShopTopViewController : AppViewController
	{
		ShopStatusModel mShopStatus = null;
		EventCoinModel mCurrentEventCoin;

		ShopTopView mTopView_mc;
		bool mIsCompletedAppearTask;

		/// <summary>
		/// Nullable so that no saved position can be told apart from a saved position of 0.
		/// </summary>
		float? mScrollHistoryY = null;

		public ShopTopViewController(DisplayObjectContainer container)
			: base(container)
		{
			Content = Content.SHOP_TOP;
			Title = "商店";
			// Subscribed for the controller's lifetime; the handlers check mTopView_mc before
			// touching the view.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		// Lifecycle Methods
		//
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// The scroll position is read before the view is removed.
			base.Disappear(animated);
			if (mTopView_mc != null)
			{
				mScrollHistoryY = mTopView_mc.GetScrollY();
			}
			RemoveTopView();
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			base.Destroy();
		}

		// Profile Header
		//
		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.SHOP;
		}

		void Retry()
		{
			StartAppearTask();
		}

		// Appear
		//
		void StartAppearTask()
		{
			StopAppearTask();
			MainScene.Instance.Lock(true);
			// mIsCompletedAppearTask is set in AddViews, so after the first successful build only
			// the shorter status refresh runs.
			RunAppearTask(mIsCompletedAppearTask ? CreateUpdateTask() : CreateAppearTask());
		}

		System.Collections.IEnumerator[] CreateAppearTask()
		{
			return new System.Collections.IEnumerator []
			{
				CheckAssetLastModified(),
				CheckLoginBonus(),
				CheckNews(true),
				LoadSwfBundles(LinkageSWF.SHOP, LinkageSWF.GACHA),
				RetrieveShopStatus(),
				Routine.Func(() => {
					AddViews();
				}),
			};
		}

		IEnumerator[] CreateUpdateTask()
		{
			return new System.Collections.IEnumerator []
			{
				RetrieveShopStatus(),
				Routine.Func(() => {
					AddViews();
				}),
			};
		}

		/// <summary>
		/// On success, a maintenance status also clears the cached gacha list and CPU battle
		/// entries. On error the scene is unlocked and closing the alert calls Retry, which starts
		/// the appear task again.
		/// </summary>
		IEnumerator RetrieveShopStatus()
		{
			var retrieving = true;

			var api = new ShopStatusAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, shopStatus) => {
					mShopStatus = shopStatus;

					if (mShopStatus.Status.IsMaintenance)
					{
						ClearAPICaches();
					}

					retrieving = false;
				},
				(sender, apiError) => {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
						Retry();
					},
						"關閉"
					);
				}
			);
			api.Send();

			while (retrieving) { yield return null; }
		}

		void AddViews()
		{
			// Unlock happens here because this is the final step of both task variants.
			MainScene.Instance.Unlock();
			mIsCompletedAppearTask = true;

			ConnectPvP();

			AddTopView();
		}

		void AddTopView()
		{
			RemoveTopView();

			// The current event coin may be null; UpdateCoinCounts then shows 0, and the
			// event-coin shop entry shows an ended alert.
			mCurrentEventCoin = mShopStatus.GetCurrentEventCoin(APIClock.Instance.Now);

			mTopView_mc = new ShopTopView(mShopStatus.Status, mCurrentEventCoin, mShopStatus.PurchaseSaleList, mShopStatus.VCItemList,
				(content) => {
					PushShopContentViewController(content);
				},
				(saleProduct) => {
					PresentSpecialPackViewController(saleProduct);
				}
			);
			mView_mc.addChild(mTopView_mc);

			// Returns to where the user was when the view was last removed.
			if (mScrollHistoryY != null)
			{
				mTopView_mc.ScrollTo(mScrollHistoryY.Value);
			}

			mTopView_mc.SetHeaderButtonCallbacks(
				() => {
					PresentModalPurchaseController(false, true, null, Content.UNKNOWN, null);
				},
				() => {
					// ConnectPvP runs again after the slot use whatever success reports.
					UseAddMaxBoxSlot(null, (success) => {
						ConnectPvP();
					});
				}
			);

			UpdateStartPieceSaleDisplay();
			UpdateCoinCounts();
		}

		void RemoveTopView()
		{
			if (mTopView_mc != null)
			{
				mTopView_mc.Destroy();
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		void UpdateStartPieceSaleDisplay()
		{
			if (mTopView_mc == null) { return; }
			mTopView_mc.UpdateStarPieceSaleEnabled();
		}

		void UpdateCoinCounts()
		{
			if (mTopView_mc == null) { return; }
			mTopView_mc.UpdateCoinCounts(
				UserManager.Instance.User.ReverseCoin,
				UserManager.Instance.User.BattleCoin,
				mCurrentEventCoin == null ? 0 : mCurrentEventCoin.EventCoin);
		}

		void PresentSpecialPackViewController(ImmutablePurchaseSaleModel saleProduct)
		{
			PresentModalPurchaseController(true, true, saleProduct, Content.PURCHASE_SPECIAL_PACK,
				(purchased, toContent) => {
					// The top view is rebuilt only after a purchase; the jump to toContent happens
					// either way.
					if (purchased) { AddTopView(); }

					MainSceneHelper.JumpToTabContent(toContent);
				}
			);
		}

		void PushShopContentViewController(Content content)
		{
			AppViewController viewController = null;
			switch (content)
			{
				case Content.SHOP_STRUCTURE_SET:
					viewController = new StructureSetViewController(mContainer_mc, mShopStatus.PurchaseSaleList);
					break;
				case Content.SHOP_REVERSE_COIN_CARD:
					viewController = new ReverseCoinShopCardViewController(mContainer_mc);
					break;
				case Content.SHOP_REVERSE_COIN_EVOITEM:
					viewController = new ShopEvoItemViewController(mContainer_mc);
					break;
				case Content.SHOP_REVERSE_COIN_EVENT:
					viewController = new ShopItemEventViewController(mContainer_mc);
					break;
				case Content.SHOP_BATTLE_COIN_CARD:
					viewController = new BattleCoinShopCardViewController(mContainer_mc);
					break;
				case Content.SHOP_EVENT_COIN:
					// With no current event coin, an event-ended alert is shown and nothing is
					// pushed.
					if (mCurrentEventCoin == null)
					{
						Alert.Create(CameraHelper.AlertLayer, null, "活動已經結束了。", null, "關閉", "sfx_sys005");
						return;
					}
					viewController = new ShopEventCoinViewController(mContainer_mc, mCurrentEventCoin);
					break;
				default:
					break;
			}
			NavigationController.PushViewController(viewController, Content.UNKNOWN);
		}

		void ClearAPICaches()
		{
			APICacheTable.Unset("GACHA_LIST");
			APICacheTable.Unset("VS_CPU");
		}

		// Events
		void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			// Purchase sync data clears the API caches, replaces the sale list and refreshes the
			// star piece sale display; coin counts are refreshed on every update.
			if (args.PurchaseSyncData != null)
			{
				ClearAPICaches();
				var purchaseSaleList = args.PurchaseSyncData.NewSaleList;
				mShopStatus.ChangePurchaseSaleList(purchaseSaleList);
				UpdateStartPieceSaleDisplay();
			}
			UpdateCoinCounts();
		}
	}
}
