/*
 * Lists the items that can be bought with one event's coin. StartAppearTask loads the bundle and
 * re-fetches the event coin model by its id, then unlocks the scene, builds the header and list
 * view, and runs Filter. Filter recomputes mDisplayShopItemList from the model, the current time
 * and the filter's item types. UpdateView then pushes the row count, the coin balance and the
 * filter badge to the views. Purchases, made through a buy delegate created per cell, and filter
 * changes both lead back to Filter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class ShopEventCoinViewController : AbstractShopViewController
    {
    	private EventCoinModel mEventCoin;
    	/// <summary>
    	/// Never reset, so the filter selection carries over between appearances.
    	/// </summary>
    	private EventCoinFilterInfo mFilterInfo = new EventCoinFilterInfo();
    	private List<IShopItem> mDisplayShopItemList;
    	
    	private BoxHeader mHeader_mc;
    	private NavigationBarRightItemEventCoin mRightBarItem_mc;
    	private ListView<ShopItemCell> mListView_mc;
    
    	public ShopEventCoinViewController (DisplayObjectContainer container, EventCoinModel eventCoinModel) : base(container)
    	{
    		Content = Content.SHOP_REVERSE_COIN_EVOITEM;
    		mEventCoin = eventCoinModel;
    		// eventCoinModel must not be null, since its name and id are read here and when the
    		// right bar item is built.
    		Title = mEventCoin.EventName + "交換所";
    	}
    	
    	public override ShopType TargetShopType {
    		get { return ShopType.EVENT_COIN; }
    	}
    
    	public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    	{
    		base.Appear (animated, destinationContent, navigationOptions);
    		StartAppearTask ();
    	}
    	
    	public override void Disappear (bool animated)
    	{
    		// Views are removed after the load chain stops, so a pending final step cannot re-add
    		// them.
    		StopAppearTask();
    		RemoveViews ();
    		base.Disappear (animated);
    	}
    
    	public override void Destroy ()
    	{
    		base.Destroy ();
    	}
    	
    	public override NavigationBarRightItem CreateNavigationRightItem()
    	{
	 		// Reached through the base class's default case for EVENT_COIN. The reference is kept
	 		// so UpdateView can refresh the balance.
	 		mRightBarItem_mc = new NavigationBarRightItemEventCoin(mEventCoin.EventCoinId, () => {
	 			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mEventCoin.DescURL, null);
	 		});
	 		mRightBarItem_mc.UpdateText(mEventCoin.EventCoin);
	 		return mRightBarItem_mc;
    	}
    
    	private void StartAppearTask ()
    	{
    		StopAppearTask ();
    		MainScene.Instance.Lock(true);
    		RunAppearTask (new IEnumerator[] {
    			LoadSwfBundles (LinkageSWF.EVO_ITEM_BOX),
    			RetritiveEventCoin(),
    			Routine.Func (() => {
    				MainScene.Instance.Unlock ();
    				AddViews ();
    				// Filter runs after AddViews because UpdateView returns early while there is
    				// no list view.
    				Filter();
    			}),
    		});
    	}
    	
    	private IEnumerator RetritiveEventCoin()
    	{
    		var retrieving = true;
    		var api = new EventCoinShopGoodsListAPI (UserManager.Instance.Session);
    		api.RegisterCallback ((sender, eventCoin) => {
    			retrieving = false;
    			// Replaces the model given to the constructor. Cells, the filter and the balance
    			// text read this fetched instance from then on.
    			mEventCoin = eventCoin;
    		}, (sender, apiError) => {
    			MainScene.Instance.Unlock ();
    			AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, apiError, (alert, index) => {
    				// Closing the error alert pops this controller, since there is nothing to
    				// show.
    				NavigationController.PopViewController();
    			}, "關閉");
    		});
    		api.Send (mEventCoin.EventCoinId);
    		while (retrieving) {
    			yield return null;
    		}
    	}
    
    	// -- Filter --
    
    	private void Filter (bool scrollToTop = true)
    	{
    		// The purchasable check uses the current clock time, so items can drop out between
    		// refreshes.
    		mDisplayShopItemList = mEventCoin.GetPurchasableItemList(APIClock.Instance.Now, mFilterInfo.GetShopItemTypeList());
    		UpdateView(scrollToTop);
    	}
    
    	private void UpdateView (bool scrollToTop = true)
    	{
    		// Skips the view updates when Filter runs before the views exist or after they are
    		// removed.
    		if (mListView_mc == null) {
    			return;
    		}
    		mHeader_mc.UpdateFilterButton (mFilterInfo.IsExistCheckedFilter ());
    		mRightBarItem_mc.UpdateText (mEventCoin.EventCoin);
    		mListView_mc.UpdateCellCount (mDisplayShopItemList.Count);
    		if (scrollToTop) {
    			mListView_mc.ScrollToTop ();
    		}
    	}
    
    	// -- Views --
    
    	private void AddViews ()
    	{
    		AddHeader ();
    		AddListView ();
    	}
    
    	private void RemoveViews ()
    	{
    		RemoveHeader ();
    		RemoveListView ();
    	}
    
    	private void AddHeader ()
    	{
    		mHeader_mc = new BoxHeader ();
    		mView_mc.addChild (mHeader_mc);
    		// Places the header under the navigation bar and profile header, overlapping them by
    		// one point.
    		mHeader_mc.y = LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H - 1f;
    		mHeader_mc.AddFilterButton (PresentFilterViewController);
    	}
    
    	private void RemoveHeader ()
    	{
    		if (mHeader_mc != null) {
    			mHeader_mc.Destroy ();
    			mView_mc.removeChild (mHeader_mc);
    			mHeader_mc = null;
    		}
    	}
    
    	private void AddListView ()
    	{
    		RemoveListView ();
    		// The list fills the space from the header's bottom edge, not counting its shadow,
    		// down to the tab bar.
    		var rect = LayoutUtils.CalculateContentRect (mHeader_mc.y + mHeader_mc.HeightExludeShadow, LayoutUtils.TAB_BAR_H);
    		mListView_mc = new ListView<ShopItemCell> (null, CreateShopItemCell, UpdateShopItemCell, null, GetShopItemCellHeight);
    		mListView_mc.UpdateTableRect (rect, 0f, 30f, 30f, 0f);
    		// Added at index 0 so the list sits behind the header.
    		mView_mc.addChildAt (mListView_mc, 0);
    	}
    
    	private void RemoveListView ()
    	{
    		if (mListView_mc != null) {
    			mListView_mc.Destroy ();
    			mView_mc.removeChild (mListView_mc);
    			mListView_mc = null;
    		}
    	}
    
    	private ShopItemCell CreateShopItemCell ()
    	{
    		// Each created cell gets its own buy delegate bound to mEventCoin as it was at
    		// creation.
    		var shopItemBuyDelegate = new ShopItemEventCoinBuyDelegate (this, mEventCoin, (targetShopItem, buyCount, result) => {
    			// When the reward carries event coin data, the item is marked purchased once per
    			// unit bought and the balance is set to the reported after value. The list is
    			// refreshed either way, keeping the scroll position.
    			if( result.DistRewards.EventCoin!=null ){
	    			for (var i=0; i<buyCount; i++) {
	    				targetShopItem.Purchased();
	    			}
	    			mEventCoin.UpdateEventCoinCount( result.DistRewards.EventCoin.After );
	    		}
    			Filter (false);
    		});
    
    		return new ShopItemCell (ShopType.EVENT_COIN, mEventCoin.EventCoinId, (sender) => {
    			var shopItem = mDisplayShopItemList [sender.Index];
    			// Only these item types start a purchase; taps on any other type do nothing.
    			switch (shopItem.GetItemType ()) {
    			case ShopItemType.CARD:
    			case ShopItemType.EVOITEM:
    			case ShopItemType.GOLD:
    			case ShopItemType.REVERSE_COIN:
    			case ShopItemType.BATTLE_COIN:
    				shopItemBuyDelegate.SelectShopItem (shopItem);
    				break;
    			default:
    				break;
    			}
    		}, (sender) => {
    			// Detail opens only for card items; other item types fail the cast and are
    			// ignored.
    			var comShopItem = mDisplayShopItemList [sender.Index] as IShopItemCard;
    			if (comShopItem != null) {
    				var card = comShopItem.Card.CopyAsMutableCardModel ();
    				PresentOthersCardDetail (card, null);
    			}
    		});
    	}
    
    	private void UpdateShopItemCell (ShopItemCell cell)
    	{
    		var shopItem = mDisplayShopItemList [cell.Index];
    		cell.Update (shopItem, shopItem.Purchasable (APIClock.Instance.Now));
    	}
    
    	private float GetShopItemCellHeight (int index)
    	{
    		var defaultHeight = mListView_mc.DefaultCellHeight;
    		var cellHeight = 0f;
    		var shopItem = mDisplayShopItemList [index];
    
    		// Example: RemainCount -1 with no class restriction gets the default height.
    		// RemainCount 3, or any class restriction, adds TRADABLE_COUNT_HEIGHT for the extra
    		// row.
    		if (shopItem.RemainCount == -1 && !shopItem.ExistClassRestricted) {
    			cellHeight = defaultHeight;
    		} else {
    			cellHeight = defaultHeight + ShopItemCell.TRADABLE_COUNT_HEIGHT;
    		}
    
    		return cellHeight;
    	}
    	
    	// -- ModalController --
    	
    	private void PresentFilterViewController()
    	{
    		// Snapshot taken before the dialog edits mFilterInfo in place. It is compared
    		// afterwards so that an unchanged selection skips the refresh and scroll reset.
    		var indexList = mFilterInfo.GetCheckedIndexList ();
    		var controller = new FilterViewController (CameraHelper.ModalLayer, "絞り込み", mFilterInfo);
    		controller.CompleteCallback = () => {
    			controller.Disappear (false);
    			controller.Destroy ();
    			controller = null;
    			if (indexList.SequenceEqual (mFilterInfo.GetCheckedIndexList ())) {
    				return;
    			}
    			Filter ();
    		};
    		controller.Appear (true);
    	}
    }
}
