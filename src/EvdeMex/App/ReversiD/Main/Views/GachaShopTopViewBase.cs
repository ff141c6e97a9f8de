/*
 * Base for gacha shop top screens. AddChildren builds a star-piece header, then runs Layout to fit
 * the header and compute the scaled content rectangle. It then shows either a maintenance notice
 * or a scroll view filled by the subclass's AddScrollItems. mStatus is only read here, so a
 * subclass has to assign it before calling AddChildren for the maintenance check to apply. Destroy
 * tears down the scroll view, maintenance view and header before the base container.
 */
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class GachaShopTopViewBase : AppDisplayObjectContainer
	{
		protected IStatus mStatus;
		protected ImmutablePurchaseSaleListModel mSaleList;
		protected ImmutableVCItemListModel mVCItemList;

		protected UnityEngine.Rect mResizedRect;
		protected float mResizedScale;

		protected StarPieceHeaderView mHeader_mc;

		protected MovieClip mScrollItem_mc;
		protected ScrollView mScrollView_mc;

		protected MaintenanceView mMaintenanceView_mc;

		public GachaShopTopViewBase(ImmutablePurchaseSaleListModel saleList, ImmutableVCItemListModel vcItemList)
		{
			mSaleList = saleList;
			mVCItemList = vcItemList;
		}

		public override void Destroy()
		{

			RemoveScrollView();
			RemoveMaintenanceView();
			RemoveHeader();
			base.Destroy();
		}

		public void SetHeaderButtonCallbacks(Action purchaseCallback, Action maxBoxSlotCallback)
		{
			if(mHeader_mc != null)
			{
				mHeader_mc.SetButtonCallbacks(purchaseCallback, maxBoxSlotCallback);
			}
		}

		public void UpdateStarPieceSaleEnabled()
		{
			if(mHeader_mc == null || mSaleList == null)
			{
				return;
			}
			var flg = mSaleList.ExistPurchasableVCNow();
			mHeader_mc.SetStarPieceSaleEnabled(flg);
		}

		protected override void Layout()
		{
			base.Layout();

			// ヘッダーを幅フィットして配置
			LayoutUtils.FitToStageWidth(mHeader_mc);
			mHeader_mc.y = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H;

			var y = mHeader_mc.y + mHeader_mc.BaseHeight + LayoutUtils.CONTENT_TOP_MARGIN;
			var h = LayoutUtils.TAB_BAR_H;
			// コンテンツ部分を拡縮して配置
			mResizedRect = LayoutUtils.CalculateContentRect(y, h);
			// Scale is relative to a 1024-wide layout. A 768-wide rect gives 0.75, which is
			// applied to the scroll spacing and to the maintenance view.
			mResizedScale = mResizedRect.width / 1024f;
		}

		protected void AddChildren()
		{
			AddAsset(null);
			AddHeader();

			// Layout must follow AddHeader, since it dereferences mHeader_mc. It must also come
			// before either view is built, because both read mResizedRect and mResizedScale.
			Layout();

			if(mStatus != null && mStatus.IsMaintenance)
			{
				// メンテナンス中
				AddMaintenanceView();
				return;
			}

			AddScrollView();
		}

		/// <summary>
		/// Subclasses override this to build their items into mScrollItem_mc. The scroll view's
		/// content height is read from it right after this returns, so the items must be complete
		/// by then.
		/// </summary>
		protected virtual void AddScrollItems()
		{
			mScrollItem_mc = new MovieClip();
		}

		private void AddHeader()
		{
			RemoveHeader();

			mHeader_mc = new StarPieceHeaderView(mVCItemList.AddMaxBoxSlotItem.Price);
			mAsset_mc.addChild(mHeader_mc);
		}
		private void RemoveHeader()
		{
			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mAsset_mc.removeChild(mHeader_mc);
				mHeader_mc = null;
			}
		}

		private void AddScrollView()
		{
			AddScrollItems();
			mScrollView_mc = new ScrollView(mResizedRect.width, mResizedRect.height, 5 * mResizedScale, 40 * mResizedScale,0);
			mScrollView_mc.AddItem(mScrollItem_mc);
			mScrollView_mc.ContentSize = new UnityEngine.Vector2(mResizedRect.width, mScrollItem_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
			// Index 0 places the scroll view beneath the header and the other children.
			mAsset_mc.addChildAt(mScrollView_mc, 0);
			mScrollView_mc.x = (LayoutUtils.STAGE_W - mResizedRect.width) * 0.5f;
			mScrollView_mc.y = mResizedRect.y;
		}
		private void RemoveScrollView()
		{
			if (mScrollView_mc != null)
			{
				mScrollView_mc.Destroy();
				mAsset_mc.removeChild(mScrollView_mc);
				mScrollView_mc = null;
			}
		}

		private void AddMaintenanceView()
		{
			mMaintenanceView_mc = new MaintenanceView(mStatus.Message, "＜維護中＞", 800f);
			mAsset_mc.addChild(mMaintenanceView_mc);
			Scale(mMaintenanceView_mc, mResizedScale);
			mMaintenanceView_mc.x = LayoutUtils.STAGE_W * 0.5f;
			// This puts the view 40% of the way down the free space. For rect y 300, height 1000
			// and view height 200, y = 300 + 800 * 0.4 = 620.
			mMaintenanceView_mc.y = mResizedRect.y + (mResizedRect.height - mMaintenanceView_mc.height) * 0.4f;
		}
		private void RemoveMaintenanceView()
		{
			if (mMaintenanceView_mc != null)
			{
				mMaintenanceView_mc.Destroy();
				mMaintenanceView_mc = null;
			}
		}
	}
}
