/*
 * Shows the reverse-coin shop events in a ShopEventView under a header that has a filter button.
 * On appear it locks the scene and fetches the purchasable event model, then unlocks, adds the
 * header and event view and renders. UpdateDisplay recomputes the purchasable list at the current
 * API time, applies the filter, updates the filter button and rebuilds the table. Taps on events
 * that are already exchanged or out of schedule show an alert that redraws when closed; other taps
 * go to the shared buy delegate.
 */
using System.Collections;

using pumpkin.display;


using UnityEngine;

using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ShopItemEventViewController : AbstractShopViewController
	{
		/// <summary>
		/// Null until the fetch succeeds; UpdateDisplay and OnEventBuySuccess dereference it.
		/// </summary>
		ShopItemEventListModel mPurchasableModel = null;
		FilterInfoList<IShopItemEvent> mFilterInfoList;

		BoxHeader mHeader_mc;
		ShopEventView mShopEventView_mc;

		public ShopItemEventViewController(DisplayObjectContainer container)
			: base(container)
		{
			Content = Content.SHOP_REVERSE_COIN_EVENT;
			Title = "活動交換";
			mShopItemBuyDelegate.EventBuySuccess = OnEventBuySuccess;
			mShopItemBuyDelegate.SaleStateChanged = () => UpdateDisplay(false);

			// Built once in the constructor, so filter choices last across Disappear and Appear
			// for this controller instance.
			mFilterInfoList = BattleFilterFactory.CreateFilterList<IShopItemEvent>(null);
		}

		// Life cycle Methods
		//
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// Here the base disappears first and the views are removed afterwards.
			base.Disappear(animated);
			RemoveHeaderView();
			RemoveShopEventView();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		// Appear
		//
		void StartAppearTask()
		{
			StopAppearTask();

			MainScene.Instance.Lock(true);
			RunAppearTask(
				RetrieveEvents(),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddHeaderView();
					AddShopEventView();
					UpdateDisplay(false);
				})
			);
		}

		/// <summary>
		/// Polls each frame until the success callback clears the flag. On error the scene is
		/// unlocked and an alert with an empty handler is shown, and the flag stays set.
		/// </summary>
		IEnumerator RetrieveEvents()
		{
			var retrieving = true;

			var api = new ReverseCoinShopEventListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, model) => {
					retrieving = false;
					// Assign
					mPurchasableModel = model;
				},
				(sender, apiError) => {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
					},
						"關閉"
					);
				}
			);
			api.Send();

			while (retrieving) { yield return null; }
		}

		void AddShopEventView()
		{
			RemoveShopEventView();

			// The content top is computed from the layout constants plus the header's height
			// without its shadow; the tab bar height is reserved at the bottom.
			float contentTop = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H + mHeader_mc.HeightExludeShadow;
			var rect = LayoutUtils.CalculateContentRect(contentTop, LayoutUtils.TAB_BAR_H);
			mShopEventView_mc = new ShopEventView(rect,
				(targetEvent) => {
					// Checks run in order: an event that is purchased and still valid gets the
					// already-exchanged alert, an unpurchased event outside its schedule gets the
					// out-of-schedule alert, and anything else goes to purchase. Closing either
					// alert redraws the table.
					if (targetEvent.IsPurchasedAndValid())
					{
						MainScene.Instance.Unlock();
						AlertsFactory.CreateBuyEventAlreadyExchanged(CameraHelper.AlertLayer, targetEvent.TitleForAlert, (alert, index) => {
							UpdateDisplay(false);
						});
					}
					else if (targetEvent.IsNotPurchasedAndOutOfSchedule())
					{
						MainScene.Instance.Unlock();
						AlertsFactory.CreateBuyEventOutOfSchedule(CameraHelper.AlertLayer, targetEvent.TitleForAlert, (alert, index) => {
							UpdateDisplay(false);
						});
					}
					else
					{
						mShopItemBuyDelegate.SelectShopItem(targetEvent);
					}
				}
			);
			mView_mc.addChildAt(mShopEventView_mc, 0);
		}

		void RemoveShopEventView()
		{
			if (mShopEventView_mc != null)
			{
				mShopEventView_mc.Destroy();
				mView_mc.removeChild(mShopEventView_mc);
				mShopEventView_mc = null;
			}
		}

		void AddHeaderView()
		{
			RemoveHeaderView();
			mHeader_mc = new BoxHeader();
			mView_mc.addChild(mHeader_mc);
			mHeader_mc.y = (float) LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H - 1;
			mHeader_mc.AddFilterButton(OnSelectFilter);
		}
		void RemoveHeaderView()
		{
			if (mHeader_mc != null)
			{
				mView_mc.removeChild(mHeader_mc);
				mHeader_mc.Destroy();
				mHeader_mc = null;
			}
		}

		void OnEventBuySuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
		{
			// The bought event is passed to the model's update, then UpdateDisplay recomputes the
			// list again with null.
			mPurchasableModel.UpdatePurchasableList(APIClock.Instance.Now, shopItem as IShopItemEvent);
			UpdateDisplay(false);
		}

		void OnSelectFilter()
		{
			var filterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
			filterViewController.Appear(true);
			filterViewController.CompleteCallback = () => {
				// Redraws and scrolls to top only when the filter state changed.
				if (filterViewController.IsUpdatedState())
				{
					UpdateDisplay(true);
				}
				filterViewController.Disappear(false);
				filterViewController.Destroy();
				filterViewController = null;
			};
		}

		void UpdateDisplay(bool scrollToTop = false)
		{
			// Recomputed on every call from the current API time, so each redraw reflects schedule
			// changes.
			var list = mPurchasableModel.UpdatePurchasableList(APIClock.Instance.Now, null);
			var filteredList = mFilterInfoList.Filter(list);

			mHeader_mc.UpdateFilterButton(mFilterInfoList.IsExistCheckedFilter());
			mShopEventView_mc.BuildTable(filteredList);
			if (scrollToTop) { mShopEventView_mc.ScrollToTop(); }
		}
	}
}
