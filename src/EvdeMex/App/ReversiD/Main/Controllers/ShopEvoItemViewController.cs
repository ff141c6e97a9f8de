/*
 * Lists the evolution items that can be bought with reverse coin, under a header with a filter
 * button and a sort button. On appear it locks the scene, loads the SWF bundle and fetches the
 * item list, then unlocks, builds the header and list view, builds the filter info from the
 * fetched list, reads the cached sort and applies filter and sort. The list view asks for cells by
 * index into mEvoItemList, so the model's Count after filtering sets the number of rows. Purchases
 * and sale-state changes re-run filter and sort without scrolling; Disappear tears the views down
 * and Destroy unloads item materials.
 */
using System;
using System.Collections;
using HttpStatusCode = System.Net.HttpStatusCode;
using System.Linq;

using pumpkin.display;
using pumpkin.events;


using UnityEngine;
using UnityEngine.Profiling;

using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;

using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ShopEvoItemViewController : AbstractShopViewController
	{
		/// <summary>
		/// Fetched item model; filter and sort are applied to it, and cell creation, cell updates
		/// and Destroy all index into it, so the cell count must come from its current Count.
		/// </summary>
		EvoItemListModel mEvoItemList;
		ListView<ShopItemCell> mListView_mc;
		BoxHeader mHeader_mc;
		/// <summary>
		/// Stays null until the appear task's final step; UpdateHeader checks for null, but
		/// UpdateEvoItemList and OnSelectFilter dereference it.
		/// </summary>
		EvoItemFilterInfoList mFilterInfoList = null;
		/// <summary>
		/// Seeded from the sort cache on appear; the sort dialog's result is read back from that
		/// cache, not from the dialog.
		/// </summary>
		EvolutionItemSort mCurrentSort;

		public ShopEvoItemViewController(DisplayObjectContainer container)
			: base(container)
		{
			Content = Content.SHOP_REVERSE_COIN_EVOITEM;
			Title = "進化道具交換";
			// Both buy outcomes refresh the list with scrollToTop false, so the user keeps their
			// place.
			mShopItemBuyDelegate.EvoItemBuySuccess = OnEvoItemBuySuccess;
			mShopItemBuyDelegate.SaleStateChanged = OnSaleStateChanged;
		}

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

		// ==================================================
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			if(mEvoItemList != null)
			{
				// Count is read once; material is unloaded by item Id for each index below the
				// Count at that moment.
				for (int i = 0, len = mEvoItemList.Count; i < len; i++)
				{
					AssetBundleUtils.UnloadEvItemMaterial(mEvoItemList[i].Id);
				}
			}
			base.Destroy();
		}

		// ==================================================
		void StartAppearTask()
		{
			StopAppearTask();

			MainScene.Instance.Lock(true);
			// Steps run in order: the final step relies on mEvoItemList from RetrieveEvoItemList,
			// AddViews must precede UpdateHeader (which skips a null header), and the filter info
			// must exist before UpdateEvoItemList reads its Filter.
			RunAppearTask(
				LoadSwfBundles(LinkageSWF.EVO_ITEM_BOX),
				RetrieveEvoItemList(),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddViews();
					mFilterInfoList = new EvoItemFilterInfoList(mEvoItemList);
					mCurrentSort = EvoItemSortHelper.GetSortCache();
					UpdateHeader();
					UpdateEvoItemList(true);
				})
			);
		}

		/// <summary>
		/// Turns the callback API into a coroutine step that yields once per frame until the
		/// success callback clears the flag. On error the flag is never cleared; the scene is
		/// unlocked, the appear task is stopped and an alert with one close button is shown.
		/// </summary>
		System.Collections.IEnumerator RetrieveEvoItemList()
		{
			var retrieving = true;

			var api = new ReverseCoinShopEvoItemListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, list) => {
					mEvoItemList = list;
					retrieving = false;
				},
				(sender, apiError) => {
					MainScene.Instance.Unlock();
					StopAppearTask();

					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null,
						"關閉"
					);
				}
			);
			api.Send();

			while (retrieving) { yield return null; }
		}

		void AddViews()
		{
			AddHeader();
			AddListView();
		}

		void RemoveViews()
		{
			RemoveHeader();
			RemoveListView();
		}

		void AddHeader()
		{
			mHeader_mc = new BoxHeader();
			mView_mc.addChild(mHeader_mc);
			// Placed just below the nav bar and profile header, one unit higher so the edges
			// overlap.
			mHeader_mc.y = (float) (LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H) - 1;
			mHeader_mc.AddFilterButton(OnSelectFilter);
			mHeader_mc.AddSortButton(OnSelectSort);
		}
		void RemoveHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mView_mc.removeChild(mHeader_mc);
				mHeader_mc = null;
			}
		}
		void UpdateHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.UpdateFilterButton(mFilterInfoList != null && mFilterInfoList.IsExistCheckedFilter());
				mHeader_mc.UpdateSortButton(EvoItemSortHelper.GetSortLabel(mCurrentSort));
			}
		}

		void AddListView()
		{
			RemoveListView();

			// The list starts below the header's height without its shadow and leaves room for the
			// tab bar at the bottom; adding it at index 0 keeps it behind the header and its
			// shadow.
			float contentTop = mHeader_mc.y + mHeader_mc.HeightExludeShadow;
			var rect = LayoutUtils.CalculateContentRect(contentTop, LayoutUtils.TAB_BAR_H);

			mListView_mc = new ListView<ShopItemCell>(null, CreateShopItemCell, UpdateShopItemCell, null, null);
			mListView_mc.UpdateTableRect(rect, -5, 30, 30, 0);
			mView_mc.addChildAt(mListView_mc, 0);
		}

		void RemoveListView()
		{
			if (mListView_mc != null)
			{
				mListView_mc.Destroy();
				mView_mc.removeChild(mListView_mc);
				mListView_mc = null;
			}
		}

		ShopItemCell CreateShopItemCell()
		{
			var cell = new ShopItemCell(ShopType.REVERSE_COIN, null,
				(sender) => {
					// The item is looked up by the cell's index at tap time, so it follows the
					// current filter and sort.
					mShopItemBuyDelegate.SelectShopItem(mEvoItemList[sender.Index]);
				}
			);
			return cell;
		}

		void UpdateShopItemCell(ShopItemCell cell)
		{
			cell.Update(mEvoItemList[cell.Index], true);
		}

		void OnEvoItemBuySuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
		{
			UpdateEvoItemList(false);
		}

		void OnSaleStateChanged()
		{
			UpdateEvoItemList(false);
		}

		/// <summary>
		/// The reset clears the previous state, so each call rebuilds from the full list: keep only
		/// items purchasable at the current API time, then apply the sort, then the user's filter.
		/// </summary>
		void UpdateEvoItemList(bool scrollToTop = true)
		{
			mEvoItemList.ResetFilterAndSort();
			mEvoItemList.FilterPurchasableItems(APIClock.Instance.Now);
			mEvoItemList.SetSort(mCurrentSort);
			mEvoItemList.SetFilter(mFilterInfoList.Filter);

			if (mListView_mc != null)
			{
				mListView_mc.UpdateCellCount(mEvoItemList.Count);
				if (scrollToTop)
				{
					mListView_mc.ScrollToTop();
				}
			}
		}
		void OnSelectFilter()
		{
			// Type filter info is refreshed for the current API time before the filter dialog
			// opens.
			mFilterInfoList.UpdateTypeFilterInfoInSession(APIClock.Instance.Now);

			var filterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
			filterViewController.Appear(true);
			filterViewController.CompleteCallback = () => {
				// The list is always re-filtered, but it scrolls to top only when the dialog
				// reports that the filter state changed.
				UpdateEvoItemList(filterViewController.IsUpdatedState());
				UpdateHeader();
				filterViewController.Disappear(false);
				filterViewController.Destroy();
				filterViewController = null;
			};
		}
		void OnSelectSort()
		{
			var sortViewController = new EvoItemSortViewController(CameraHelper.ModalLayer, mCurrentSort);
			sortViewController.Appear(true);
			sortViewController.CompleteCallback = () => {
				// If the cached sort equals the current one, the list is neither rebuilt nor
				// scrolled; only the header is refreshed.
				var sessionSort = EvoItemSortHelper.GetSortCache();
				if (sessionSort != mCurrentSort)
				{
					mCurrentSort = sessionSort;
					UpdateEvoItemList(true);
				}
				UpdateHeader();
				sortViewController.Disappear(false);
				sortViewController.Destroy();
				sortViewController = null;
			};
		}
	}
}
