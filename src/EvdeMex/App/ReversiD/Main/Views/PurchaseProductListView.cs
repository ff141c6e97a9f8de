/*
 * Lists purchasable products in a scrolling TableView above a footer with age-range information
 * and a close button. The constructor stores the models and callbacks, builds the footer, and then
 * builds the table, whose size depends on the footer's height. Cells have one of two heights,
 * depending on whether the product is on sale, so cell positions and the total content height come
 * from summing per-product heights. Tapping a cell calls the purchase callback with that cell's
 * index; the footer receives the detail and close callbacks.
 */
using System;
using UnityEngine;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class PurchaseProductListView : AppDisplayObjectContainer
	{
		private Action<int> mPurchaseCallback;
		private Action<int> mDetailButtonCallback;
		private Action mCloseCallback;
		private Rect mRectPerCell;
		private float mResizedScale;
		private float mHeightPerCellSale;
		
		private ImmutablePurchaseProductListModel mProductList;
		private ImmutablePurchaseAgeRangeModel mAgeRange;
		private TableView mTableView_mc;
		private MovieClip mTableFooterView_mc;
		private PurchaseViewFooter mFooter_mc;
		
		public PurchaseProductListView(
			ImmutablePurchaseProductListModel productList,
			ImmutablePurchaseAgeRangeModel ageRange,
			MovieClip tableFooterView,
			Action<int> purchaseCallback,
			Action<int> detailButtonCallback,
			Action closeCallback)
		{
			//-> Data
			this.mProductList = productList;
			this.mAgeRange = ageRange;
			this.mTableFooterView_mc = tableFooterView;
			this.mPurchaseCallback = purchaseCallback;
			this.mCloseCallback = closeCallback;
			this.mDetailButtonCallback = detailButtonCallback;
		
			// This scale is applied to cells, margins, the warning text and the table footer view.
			this.mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			
			AddChildren();
			Layout();
			// AddTableView reads the footer's height, so the footer must already exist.
			AddTableView();
		}
		
		public override void Destroy()
		{
			RemoveTableView();
			mFooter_mc.Destroy();
			
			base.Destroy();
		}
		
		// 更新
		public void Update()
		{
			Vector2 contentSize = mTableView_mc.ContentSize;
			// The table footer view is placed right after the last cell. Its height plus a scaled
			// 50-unit margin is then added to the scrollable height.
			contentSize.y = GetContentHeight();
			if (mTableFooterView_mc != null)
			{
				mTableFooterView_mc.y = contentSize.y;
				contentSize.y += mTableFooterView_mc.height + (50f * mResizedScale);
			}
			
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
			mFooter_mc.Update();
		}
		
		// テーブルビューが参照するデリゲートメソッド: 表示するアイテムの数を返す
		private int DelegateNumOfCells()
		{
			return mProductList.Count;
		}
		
		// テーブルビューが参照するデリゲートメソッド: 表示範囲の矩形を返す
		private Rect DelegateCellRect(int index)
		{
			// A cell's y is the sum of the heights of all earlier cells. For example, with heights
			// 200 and 260, index 2 starts at y 460.
			Rect result = new Rect(mRectPerCell.x, 0, mRectPerCell.width, 0);
			float offsetY = 0;
			for (int i = 0; i < index; i++)
			{
				offsetY += GetCellHeight(mProductList[i]);
			}
			result.height = GetCellHeight(mProductList[index]);
			result.y = offsetY;
			return result;
		}
		
		// テーブルビューが参照するデリゲートメソッド: 表示するセルを返す
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			StarPieceCell starPieceCell = null;
			if (reuseCell == null)
			{
				// The callback reads sender.Index at tap time, so a reused cell reports the index
				// it was last given.
				starPieceCell = new StarPieceCell((ITableCell sender) =>
				{
					mPurchaseCallback(sender.Index);
				});
				// Scaling happens only when a cell is created; reused cells keep the scale they
				// already have.
				Scale(starPieceCell, mResizedScale);
			}
			else
			{
				starPieceCell = reuseCell as StarPieceCell;
			}
			
			starPieceCell.Index = index;
			
			ImmutablePurchaseProductModel product = mProductList[index];
			// The age range decides from each product's price whether that cell is selectable.
			starPieceCell.Update(product, mAgeRange.IsSelectable(product.Price));
			
			return starPieceCell;
		}
		
		//------------------------------------------------------------------------------------------
		//MARK: Layout
		//------------------------------------------------------------------------------------------
		
		protected override void Layout()
		{
			base.Layout();
		}
		
		//------------------------------------------------------------------------------------------
		//MARK: Parts
		//------------------------------------------------------------------------------------------
		
		private void AddChildren()
		{
			AddAsset(null);
			AddFooter();
		}
		
		private void AddFooter()
		{
			mFooter_mc = new PurchaseViewFooter(
        mAgeRange,
				(int index) =>
				{
					mDetailButtonCallback(index);
				},
				() =>
				{
					mCloseCallback();
				}
			);
			addChild(mFooter_mc);
		}
		
		private void AddTableView()
		{
			// Any existing table is removed first, so calling this again never stacks two tables.
			RemoveTableView();
			
			float topH = LayoutUtils.NAV_BAR_H;
			// The footer's shadow strip is subtracted, so the content area reaches under the
			// shadow.
			float bottomH = mFooter_mc.ActualHeight - mFooter_mc.ShadowHeight;
			Rect viewRect = LayoutUtils.CalculateContentRect(topH, bottomH);
			
			float marginBetweenCells = 50f * mResizedScale;
			mRectPerCell = StarPieceCell.CELL_RECT;
			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			// This centres cells horizontally. For example, a view width of 1000 and a cell width
			// of 800 give x 100.
			mRectPerCell.x = (viewRect.width - mRectPerCell.width) * 0.5f;
			mHeightPerCellSale = StarPieceCell.CELL_SALE_RECT.height * mResizedScale;
			
			mTableView_mc = new TableView(
				viewRect.width,
				viewRect.height,
				marginBetweenCells + (190f * mResizedScale),
				marginBetweenCells,
				0);
			mTableView_mc.x = viewRect.x;
			mTableView_mc.y = viewRect.y;
			
			// 参照するデリゲートのメソッドを設定
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			
			mAsset_mc.addChild(mTableView_mc);
			
			// 警告文
			var warning = LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "WarningText");
			mTableView_mc.ScrollView.addChild(warning);
			Scale(warning, mResizedScale);
			warning.x = viewRect.width * 0.5f;
			// The warning sits above the scroll content's origin, at a negative y, with a scaled
			// 38-unit gap.
			warning.y = -warning.height - (38f * mResizedScale);
			
			if (mTableFooterView_mc != null)
			{
				Scale(mTableFooterView_mc, mResizedScale);
				mTableView_mc.ScrollView.addChild(mTableFooterView_mc);
				// The table footer view lines up with the cells' left edge; Update sets its y.
				mTableFooterView_mc.x = mRectPerCell.x;
			}
			
			// Update sets the content size, which needs mRectPerCell and mHeightPerCellSale
			// computed above.
			Update();
		}
		
		private void RemoveTableView()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
		
		//------------------------------------------------------------------------------------------
		//MARK: Private Methods
		//------------------------------------------------------------------------------------------
		
		// コンテンツの高さを取得
		private float GetContentHeight()
		{
			float totalHeight = 0;
			foreach (ImmutablePurchaseProductModel product in mProductList)
			{
				totalHeight += GetCellHeight(product);
			}
			return totalHeight;
		}
		
		// セルの高さを取得
		private float GetCellHeight(ImmutablePurchaseProductModel product)
		{
			// Sale products use the taller height from CELL_SALE_RECT.
			return product.IsSale ? mHeightPerCellSale : mRectPerCell.height;
		}
	}
}
