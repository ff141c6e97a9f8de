/*
 * Base for shop screens. It owns a ShopItemBuyDelegate created for TargetShopType and shows a coin
 * display on the navigation bar's right side while the screen is visible, clearing it on
 * Disappear. Subclasses choose the shop by overriding TargetShopType. For types other than reverse
 * coin and battle coin, they can supply their own right item through CreateNavigationRightItem.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class AbstractShopViewController : AppViewController
	{
		protected ShopItemBuyDelegate mShopItemBuyDelegate;
		
		public AbstractShopViewController(DisplayObjectContainer container) : base(container)
		{
			// TargetShopType is virtual and read here in the base constructor, so an override runs
			// before the subclass constructor body. Overrides therefore return a constant rather
			// than depend on subclass fields.
			mShopItemBuyDelegate = new ShopItemBuyDelegate(TargetShopType, this);
		}
		
		public virtual ShopType TargetShopType {
			get { return ShopType.REVERSE_COIN; }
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
			AddNavigationBarRightBarItem();
		}

		public override void Disappear(bool animated)
		{
			// Stopping the appear chain keeps its final step from adding views after the screen is
			// hidden.
			StopAppearTask();
			// Passing null removes the right item that Appear added.
			NavigationController.NavigationBar.SetRightItem(null, 12f);
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// The null check lets Destroy run more than once without touching a released delegate.
			if (mShopItemBuyDelegate != null) {
				mShopItemBuyDelegate.Destroy();
				mShopItemBuyDelegate = null;
			}
			base.Destroy();
		}

		private void AddNavigationBarRightBarItem()
		{
			NavigationBarRightItem rightItem = null;
			switch (TargetShopType) {
			case ShopType.REVERSE_COIN:
				rightItem = new NavigationBarRightItemReverseCoin();
				break;
			case ShopType.BATTLE_COIN:
				rightItem = new NavigationBarRightItemBattleCoin();
				break;
			default:
				// For example, EVENT_COIN lands here. A null return leaves the bar without a right
				// item.
				rightItem = CreateNavigationRightItem();
				if (rightItem == null) {
					return;
				}
				break;
			}
			NavigationController.NavigationBar.SetRightItem(rightItem, 12f);
		}

		public virtual NavigationBarRightItem CreateNavigationRightItem()
		{
			return null;
		}
	}
}
