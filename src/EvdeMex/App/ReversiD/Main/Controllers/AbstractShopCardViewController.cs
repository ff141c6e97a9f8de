/*
 * Shows one shop's card list for a single coin type. Each subclass supplies RetrieveCards to fill
 * mAllList, and StartAppearTask runs bundle loading, that retrieval, and then unlocks the scene
 * and builds the ShopCardView, in that order. Every later change goes through UpdateDisplay, which
 * recomputes the purchasable list for the current clock time, applies the filter and sort, and
 * rebuilds the table. Such changes are a sort picked in the sort menu, a filter set in the filter
 * dialog, or a purchase or sale-state change reported by the buy delegate. The view is removed on
 * both Disappear and Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractShopCardViewController : AbstractShopViewController
	{
		/// <summary>
		/// Full catalog written by the subclass's RetrieveCards. UpdateDisplay reads it without a
		/// null check, so it must be set before AddShopCardView runs.
		/// </summary>
		protected ShopItemCardListModel mAllList;

		/// <summary>
		/// Cards left after the purchasable check, filter and sort, in display order. Row indices
		/// passed back by the view's buy and detail callbacks index into this list, so it must
		/// match the rows last built.
		/// </summary>
		private List<IShopItemCard> mPurchasableList;
		private ShopCardView mShopCardView_mc;
		/// <summary>
		/// Checked filter indices kept between filter dialogs and refreshes, so a rebuilt filter
		/// keeps the same selection. It is null until a filter dialog has been applied.
		/// </summary>
		private List<List<int>> mCheckedFilterIndexList;

		public AbstractShopCardViewController(DisplayObjectContainer container) : base(container)
		{
			Title = "棋子交換";
			// Routing the buy delegate's callbacks here makes purchases and sale-state changes
			// refresh the table.
			mShopItemBuyDelegate.CardBuySuccess = OnCardBuySuccess;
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
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}
		
		public override void Disappear(bool animated)
		{
			// The card view is removed before the base class hides the screen.
			RemoveShopCardView();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveShopCardView();
			base.Destroy();
		}

		protected abstract IEnumerator RetrieveCards();

		protected void StartAppearTask()
		{
			// Stopping any running chain first keeps a repeated call from running two load
			// sequences at once.
			StopAppearTask();
			// The scene stays locked while loading. It is unlocked by the final step, or by the
			// subclass's API error callback.
			MainScene.Instance.Lock(true);
			// Steps run in sequence, so the view is built only after RetrieveCards has finished
			// and mAllList is set.
			RunAppearTask(new IEnumerator[] {
				LoadSwfBundles(LinkageSWF.CARD_BOX),
				RetrieveCards(),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					AddShopCardView();
				}),
			});
		}

		private void AddShopCardView()
		{
			// Removing any existing view first keeps a single ShopCardView child.
			RemoveShopCardView();
			// Both callbacks receive a row index into mPurchasableList: the first starts a
			// purchase, the second opens that card's detail.
			mShopCardView_mc = new ShopCardView(TargetShopType, (index) => {
				var shopItem = mPurchasableList[index];
				mShopItemBuyDelegate.SelectShopItem(shopItem);
			}, (index) => {
				var card = mPurchasableList[index].Card.CopyAsMutableCardModel();
				PresentOthersCardDetail(card, null);
			});
			mShopCardView_mc.SelectSortCallback = OnSelectSortCallback;
			mShopCardView_mc.SelectFilterCallback = OnSelectFilterCallback;
			mView_mc.addChild(mShopCardView_mc);
			// The first build uses the sort saved in user prefs and resets the scroll position.
			var cardSort = UserPrefs.GetShopCardCardSort(CardSortInfoFactory.SHOP);
			UpdateDisplay(true, cardSort, null);
		}

		private void RemoveShopCardView()
		{
			if (mShopCardView_mc != null) {
				mShopCardView_mc.Destroy();
				mView_mc.removeChild(mShopCardView_mc);
				mShopCardView_mc = null;
			}
		}

		private void OnSelectSortCallback()
		{
			var controller = new CardSortMenuViewController(CameraHelper.ModalLayer, CardSortInfoFactory.SHOP, mShopCardView_mc.CurrentCardSort);
			controller.CompleteCallback = () => {
				// The table is rebuilt and the sort saved only when the choice differs, so closing
				// the menu unchanged keeps the scroll position.
				if (controller.ActiveCardSort != mShopCardView_mc.CurrentCardSort) {
					var argCardSort = controller.ActiveCardSort;
					UpdateDisplay(true, argCardSort, null);
					UserPrefs.SaveShopCardCardSort(argCardSort);
				}
				controller.Disappear(true);
				controller.Destroy();
				controller = null;
			};
			controller.Appear(true);
		}
		
		private void OnSelectFilterCallback()
		{
			// The dialog opens with the indices that were checked last.
			var info = CardFilterFactory.CreateShopCard(mCheckedFilterIndexList);
			var controller = new MultiFilterViewController(CameraHelper.ModalLayer, info);
			controller.CompleteCallback = () => {
				if (controller.IsUpdatedState()) {
					// Passing the edited info, not null, makes UpdateDisplay store its new checked
					// indices.
					UpdateDisplay(true, mShopCardView_mc.CurrentCardSort, info);
				}
				controller.Disappear(true);
				controller.Destroy();
				controller = null;
			};
			controller.Appear(true);
		}

		private void OnCardBuySuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result)
		{
			// The item is marked purchased before the refresh, so the recomputed list reflects it.
			// Passing false keeps the scroll position.
			shopItem.Purchased();
			UpdateDisplay(false, mShopCardView_mc.CurrentCardSort, null);
		}
		
		private void OnSaleStateChanged()
		{
			UpdateDisplay(false, mShopCardView_mc.CurrentCardSort, null);
		}

		private void UpdateDisplay(bool resetScrollPosition, CardSort cardSort, CardFilterInfoList filterInfoList)
		{
			// With a null filterInfoList, the filter is rebuilt from the stored indices, as after
			// a sort change or a purchase. A non-null list replaces the stored indices, as after
			// the filter dialog.
			var purchasableList = mAllList.GetPurchasableList(APIClock.Instance.Now);
			if (filterInfoList == null) {
				filterInfoList = CardFilterFactory.CreateShopCard(mCheckedFilterIndexList);
			} else {
				mCheckedFilterIndexList = filterInfoList.GetCheckedIndexList();
			}

			mPurchasableList = filterInfoList.Filter(purchasableList, cardSort);
			mShopCardView_mc.BuildTable(resetScrollPosition, mPurchasableList, filterInfoList.IsExistCheckedFilter(), cardSort);
		}
	}
}
