/*
 * Shows a scrolling table of shop item cards under a header with filter and sort controls, or a
 * centred "no card" label when there is nothing to show. The constructor scales a cell template,
 * adds the asset and header, and lays them out. Callers then pass a list to BuildTable, which
 * swaps the table and the empty label so that only one is attached. The TableView pulls its data
 * through three delegates that all read the stored list. Cell heights vary per item, so each
 * cell's y is the sum of the heights above it. Purchase and card taps report the tapped cell's
 * index back to the constructor callbacks.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ShopCardView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Assigned by the owner after construction. The header's filter and sort taps forward here
        /// only when these are set, and Destroy clears them.
        /// </summary>
        public System.Action SelectSortCallback;
        public System.Action SelectFilterCallback;
        ShopType mShopType;

        /// <summary>
        /// Both callbacks receive an index into the list most recently passed to BuildTable.
        /// </summary>
        System.Action<int> mSelectPurchaseCallback;
        System.Action<int> mSelectCardCallback;

        /// <summary>
        /// Replaced on every BuildTable call and read by all of the table delegates.
        /// </summary>
        List<IShopItemCard> mPurcasableList;

        float mResizedScale;
        /// <summary>
        /// Cell template: width and height are scaled once in the constructor, x is recomputed for
        /// centring in each AddTableView, and y is overwritten by every DelegateCellRect call.
        /// </summary>
        Rect mRectPerCell;
        TableView mTableView_mc;
        CardBoxHeader mHeader_mc;
        MovieClip mEmpty_mc;

        public ShopCardView(ShopType shopType, System.Action<int> selectPurchaseCallback, System.Action<int> selectCardCallback)
        {
            mShopType = shopType;
            mSelectPurchaseCallback = selectPurchaseCallback;
            mSelectCardCallback = selectCardCallback;

            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mRectPerCell = ShopItemCell.CELL_RECT;
            // For example, a 900x200 cell at scale 0.8 becomes 720x160.
            mRectPerCell.width *= mResizedScale;
            mRectPerCell.height *= mResizedScale;

            AddChildren();
            Layout();
        }

        /// <summary>
        /// Reads straight from the header, so the value reflects the header's own state, which
        /// BuildTable overwrites with its sort argument.
        /// </summary>
        public CardSort CurrentCardSort
        {
            get { return mHeader_mc.CardSort; }
        }

        public override void Destroy()
        {
            RemoveTableView();
            mHeader_mc.Destroy();
            SelectFilterCallback = null;
            SelectSortCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// A null or empty list shows the empty label; otherwise the table is rebuilt. The header's
        /// sort and filter highlight are updated in both cases, and sort defaults to RARITY.
        /// Passing false for resetScrollPotision keeps the previous table's scroll offset.
        /// </summary>
        public void BuildTable(bool resetScrollPotision, List<IShopItemCard> cardList, bool isFiltered, CardSort sort = CardSort.RARITY)
        {
            mPurcasableList = cardList;

            if (mPurcasableList == null || mPurcasableList.Count < 1)
            {
                AddNoCardView();
            }
            else
            {
                AddTableView(resetScrollPotision);
            }

            mHeader_mc.CardSort = sort;
            mHeader_mc.HighlightFilter(isFiltered);
        }

        protected override void Layout()
        {
            base.Layout();

            // The header uses the full SCALE_X, while cells use the scale that excludes the tab
            // and nav bars.
            Scale(mHeader_mc, LayoutUtils.SCALE_X);
            mHeader_mc.y = LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H - 1f; // セル全体のボーダ分と揃えて1ピクセル上げる
        }

        /// <summary>
        /// AddAsset has to run first, because the header is attached to mAsset_mc.
        /// </summary>
        protected virtual void AddChildren()
        {
            AddAsset();
            AddHeader();
        }

        #region Header

        void AddHeader()
        {
            // The lambdas check the public callbacks at tap time, so callbacks assigned after
            // construction still take effect.
            mHeader_mc = new CardBoxHeader(() =>
            {
                if (SelectFilterCallback != null)
                {
                    SelectFilterCallback();
                }
            },
            () =>
            {
                if (SelectSortCallback != null)
                {
                    SelectSortCallback();
                }
            });

            mAsset_mc.addChild(mHeader_mc);

            mHeader_mc.PossessionCardHidden = false;
        }

        #endregion

        #region NoCardView

        /// <summary>
        /// Both views are removed first, so repeated calls never stack labels or leave a table
        /// behind.
        /// </summary>
        void AddNoCardView()
        {
            RemoveTableView();
            RemoveNoCardView();

            // The content area starts at the header's bottom edge, excluding its shadow, and ends
            // above the tab bar. The label is centred horizontally on the stage and vertically
            // inside that area.
            float headerY = mHeader_mc.y + mHeader_mc.HeightExludeShadow;
            Rect contentRect = LayoutUtils.CalculateContentRect(headerY, LayoutUtils.TAB_BAR_H);
            mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "NoCardLabel");
            mAsset_mc.addChild(mEmpty_mc);
            mEmpty_mc.scaleY = mEmpty_mc.scaleX = LayoutUtils.SCALE_X;
            mEmpty_mc.x = (LayoutUtils.STAGE_W - mEmpty_mc.width) * 0.5f;
            mEmpty_mc.y = contentRect.y + (contentRect.height - mEmpty_mc.height) * 0.5f;
        }

        void RemoveNoCardView()
        {
            if (mEmpty_mc != null)
            {
                mAsset_mc.removeChild(mEmpty_mc);
                mEmpty_mc = null;
            }
        }

        #endregion

        #region TableView

        void AddTableView(bool resetScrollPosition)
        {
            // The old table's offset has to be read here, before RemoveTableView destroys the
            // table. It falls back to float.MaxValue when a reset is requested or no table exists
            // yet.
            float currentScrollY = resetScrollPosition || mTableView_mc == null ? float.MaxValue : mTableView_mc.ScrollY;

            RemoveNoCardView();
            RemoveTableView();

            float headerY = mHeader_mc.y + mHeader_mc.HeightExludeShadow;
            Rect contentRect = LayoutUtils.CalculateContentRect(headerY, LayoutUtils.TAB_BAR_H);
            mTableView_mc = new TableView(contentRect.width, contentRect.height, 30f * mResizedScale, 30f * mResizedScale, 0f);
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            mTableView_mc.x = contentRect.x;
            mTableView_mc.y = contentRect.y;
            // Index 0 puts the table under the header in the display list, so the header draws
            // over scrolled cells.
            mAsset_mc.addChildAt(mTableView_mc, 0);

            // Centres the fixed-width cells within the table width.
            mRectPerCell.x = (contentRect.width - mRectPerCell.width) * 0.5f;

            Vector2 size = mTableView_mc.ContentSize;
            if (mPurcasableList.Count > 0)
            {
                int lastIndex = mPurcasableList.Count - 1;
                // Total content height is the last cell's y plus its own height. For example,
                // heights 160, 200 and 160 give y = 360 and a total of 520.
                size.y = DelegateCellRect(lastIndex).y + GetCellHeight(lastIndex);
            }
            else
            {
                size.y = 0f;
            }
            mTableView_mc.ContentSize = size;

            // The offset is applied after ContentSize is set. Reloading then builds the cells for
            // the restored viewport.
            mTableView_mc.ScrollY = currentScrollY;
            mTableView_mc.ReloadVisibleCells();
        }

        void RemoveTableView()
        {
            if (mTableView_mc != null)
            {
                // The table is destroyed before it is detached. The field is then nulled so later
                // Remove calls do nothing.
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }
        }

        int DelegateNumOfCells()
        {
            return mPurcasableList.Count;
        }

        /// <summary>
        /// Sums the heights of all preceding rows, so each call costs O(index). For example, index
        /// 2 gives GetCellHeight(0) + GetCellHeight(1). Rect is a value type, so the caller
        /// receives a copy of the shared template.
        /// </summary>
        Rect DelegateCellRect(int index)
        {
            float y = 0f;
            for (int i = 1; i <= index; i++)
            {
                y += GetCellHeight(i - 1);
            }
            mRectPerCell.y = y;
            return mRectPerCell;
        }

        float GetCellHeight(int index)
        {
            float height = 0f;
            IShopItemCard item = mPurcasableList[index];
            // Only an item with RemainCount -1 and no class restriction gets the base height. Any
            // other item gets extra room: with a base of 160 and an extra height of 40, it is 200.
            if (item.RemainCount == -1 && !item.ExistClassRestricted)
            {
                height = mRectPerCell.height;
            }
            else
            {
                height = mRectPerCell.height + ShopItemCell.TRADABLE_COUNT_HEIGHT;
            }
            return height;
        }

        DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            ShopItemCell cell = null;
            // A fresh cell is wired to the callbacks and scaled once. A reused cell keeps its
            // wiring and scale.
            if (reuseCell == null)
            {
                cell = new ShopItemCell(mShopType, null, (sender) =>
                {
                    mSelectPurchaseCallback(sender.Index);
                },
                (sender) =>
                {
                    mSelectCardCallback(sender.Index);
                });
                Scale(cell, mResizedScale);
            }
            else
            {
                cell = reuseCell as ShopItemCell;
            }

            // Index is reassigned on every call because reused cells move between rows. The
            // callbacks read sender.Index at tap time.
            cell.Index = index;
            cell.Update(mPurcasableList[index], true);
            return cell;
        }
        #endregion
    }
}
