/*
 * Builds a full-screen selection menu: a header, a scrolling table of cells and a footer, over a
 * dimmed background. Subclasses supply the cells. On Appear it either builds the views at once or
 * first loads the shared menu SWF bundle with the scene locked, then lays everything out from the
 * content rect. The table asks for row count, row rects and cells through the abstract Delegate
 * methods, which share mTableRect, mCellPerRect, mResizedScale and mStartCellY with the layout
 * code. Footer buttons, the hardware back key and taps on the empty table area all end in the
 * Close, Reset or Complete callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractSelectMenuViewController : AppViewController, IHardKeyBackable
    {
        /// <summary>
        /// Header and footer heights at unscaled layout size; they are multiplied by the fitted
        /// scale to find the table's top and bottom.
        /// </summary>
        private const float PSD_HEADER_HEIGHT = 104f;
        private const float PSD_FOOTER_HEIGHT = 140f;

        public Action CloseCallback;
        public Action ResetCallback;
        public Action CompleteCallback;
        public SelectMenuFooterType FooterType { get; set; }
        public bool CanSkipLoadAssets { get; set; }

        protected Rect mTableRect;
        protected Rect mCellPerRect;
        /// <summary>
        /// The scale the header got when fitted to the content width; it is reused to scale the PSD
        /// heights, the cell rect and new cells.
        /// </summary>
        protected float mResizedScale;
        /// <summary>
        /// Offset added to every cell's y so that a list shorter than the table sits centered in
        /// it.
        /// </summary>
        protected float mStartCellY;
        protected TableView mTableView_mc;
        protected BackgroundView mBg_mc;
        protected SelectMenuHeader mHeader_mc;
        protected SelectMenuFooter mFooter_mc;

        private UIButton mTableBgButton;

        public AbstractSelectMenuViewController(DisplayObjectContainer container)
            : base(container)
        {
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, EvdeMex.App.ReversiD.Main.Models.INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            RemoveViews();
            base.Disappear(animated);
        }

        /// <summary>
        /// Drops the views and clears the callbacks, so none of them is invoked after teardown,
        /// then takes the controller off the back-key service.
        /// </summary>
        public override void Destroy()
        {
            RemoveViews();
            CloseCallback = null;
            ResetCallback = null;
            CompleteCallback = null;
            HardKeyInputService.Instance.UnregisterOneShot(this);
            base.Destroy();
        }

        public void ReloadVisibleCells()
        {
            // Validate runs first so the entry list is normalized or rejected before any cell is
            // measured.
            Validate();
            // Does nothing before AddViews has built the table or after it has been removed.
            if (mTableView_mc == null)
            {
                return;
            }

            // Zeroed before measuring because DelegateCellRect adds mStartCellY to each y; an old
            // offset would inflate the measured content height.
            mStartCellY = 0;

            int num = DelegateNumOfCells();
            // An empty list hides the table instead of reloading zero cells.
            if (num == 0)
            {
                mTableView_mc.visible = false;
                return;
            }

            mTableView_mc.visible = true;
            Vector2 contentSize = mTableView_mc.ContentSize;
            // Cells are stacked top to bottom, so the content height is the bottom edge of the
            // last cell.
            contentSize.y = DelegateCellRect(num - 1).yMax;
            mTableView_mc.ContentSize = contentSize;
            mTableView_mc.MaskEnabled = false;
            mTableView_mc.ScrollBarHidden = true;

            // Example: a table height of 800 with content of 500 gives mStartCellY 150, which
            // centers the list; content taller than the table keeps the offset at 0 and scrolls.
            if (contentSize.y < mTableRect.height)
            {
                mStartCellY = (mTableRect.height - contentSize.y) * 0.5f;
            }

            mTableView_mc.ReloadVisibleCells();
        }

        /// <summary>
        /// The hardware back key acts like a tap outside the list.
        /// </summary>
        public virtual void OnTapHardKeyBackButton()
        {
            Cancel();
        }

        protected virtual void OnSelectClose()
        {
            if (CloseCallback != null)
            {
                CloseCallback();
            }
        }

        protected virtual void OnSelectReset()
        {
            if (ResetCallback != null)
            {
                ResetCallback();
            }
        }

        protected virtual void OnSelectComplete()
        {
            if (CompleteCallback != null)
            {
                CompleteCallback();
            }
        }

        /// <summary>
        /// Back-key handling is registered only once the views exist; Destroy unregisters it.
        /// </summary>
        protected virtual void OnViewAdded()
        {
            HardKeyInputService.Instance.RegisterOneShot(this);
        }

        protected abstract void Validate();
        protected abstract DisplayObject CreateTitleIconAt(int index);
        protected abstract int GetRightIconsCountAtIndex(int index);
        protected abstract List<DisplayObject> CreateRightIconListAtIndex(int index);
        protected abstract MovieClip CreateRightIconButtonAtIndex(int index);

        protected abstract int DelegateNumOfCells();
        protected abstract Rect DelegateCellRect(int index);
        protected abstract DisplayObject DelegateCreateCell(int index, object reuseCell);

        private void StartAppearTask()
        {
            // When the bundle is known to be loaded, the views are built at once and the scene is
            // not locked.
            if (CanSkipLoadAssets)
            {
                AddViews();
                return;
            }

            // Locks the scene while the bundle loads; AddViews, which runs after the load routine,
            // calls Unlock.
            MainScene.Instance.Lock(true);

            RunAppearTask(new IEnumerator[]
            {
                LoadSwfBundles(LinkageSWF.COMMON_SELECT_MENU),
                Routine.Func(AddViews)
            });
        }

        private void AddViews()
        {
            // Clears views from any earlier appear, so repeated calls don't stack duplicates.
            RemoveViews();
            MainScene.Instance.Unlock();

            Rect contentRect = LayoutUtils.CalculateContentRect(0, 0);

            mHeader_mc = new SelectMenuHeader();
            mView_mc.addChild(mHeader_mc);
            mHeader_mc.width = contentRect.width;
            // Setting scaleY to scaleX keeps the header's aspect ratio after its width is fitted.
            mHeader_mc.scaleY = mHeader_mc.scaleX;
            mHeader_mc.Title = Title;
            mHeader_mc.x = contentRect.x;

            mFooter_mc = new SelectMenuFooter(FooterType);
            mView_mc.addChild(mFooter_mc);
            mFooter_mc.ResetCallback = OnSelectReset;
            mFooter_mc.CloseCallback = OnSelectClose;
            mFooter_mc.CompleteCallback = OnSelectComplete;
            mFooter_mc.width = contentRect.width;
            mFooter_mc.scaleY = mFooter_mc.scaleX;
            mFooter_mc.x = contentRect.x;
            // Pins the footer to the bottom of the content area.
            mFooter_mc.y = contentRect.height - mFooter_mc.height;

            mResizedScale = mHeader_mc.scaleX;

            // Example: at scale 0.5 the header takes 52 and the footer takes 70, so the table is
            // the content rect moved down by 52 and shortened by 122.
            float headerHeight = PSD_HEADER_HEIGHT * mHeader_mc.scaleX;
            float footerHeight = PSD_FOOTER_HEIGHT * mFooter_mc.scaleX;
            mTableRect = new Rect(contentRect);
            mTableRect.y += headerHeight;
            mTableRect.height -= (headerHeight + footerHeight);

            mCellPerRect = SelectMenuCell.CELL_RECT;
            mCellPerRect.width = mCellPerRect.width * mResizedScale;
            mCellPerRect.height = mCellPerRect.height * mResizedScale;
            // Cells keep their scaled width and are centered across the table; DelegateCellRect
            // fills in y and height later.
            mCellPerRect.x = (mTableRect.width - mCellPerRect.width) * 0.5f;

            mTableView_mc = new TableView(mTableRect.width, mTableRect.height, 0 * mResizedScale, 0 * mResizedScale, 0);
            mTableView_mc.x = mTableRect.x;
            mTableView_mc.y = mTableRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            // The table goes in at index 0, then the background also goes in at 0 and pushes it
            // up. The final order is background at the back, then the table, then header and
            // footer on top.
            mView_mc.addChildAt(mTableView_mc, 0);
            ReloadVisibleCells();

            mBg_mc = new BackgroundView(BackgroundStyle.BLACK, 0.9f, true);
            mView_mc.addChildAt(mBg_mc, 0);

            // A tap on the table's draggable base, outside any cell, acts as Cancel.
            mTableBgButton = new UIButton(mTableView_mc.DraggableBaseView, (sender) => { Cancel(); }, null);
            mTableBgButton.PressedColor = Color.white;

            OnViewAdded();
        }

        private void RemoveViews()
        {
            RemoveTableView();

            if (mHeader_mc != null)
            {
                mHeader_mc.Destroy();
                mView_mc.removeChild(mHeader_mc);
                mHeader_mc = null;
            }

            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }

            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                mView_mc.removeChild(mBg_mc);
                mBg_mc = null;
            }
        }

        private void RemoveTableView()
        {
            if (mTableView_mc != null)
            {
                mTableView_mc.Destroy();
                mView_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }

            if (mTableBgButton != null)
            {
                mTableBgButton.Destroy();
                mTableBgButton = null;
            }
        }

        /// <summary>
        /// Completes if a complete handler exists and closes otherwise; the back key and the table
        /// background tap both come here.
        /// </summary>
        private void Cancel()
        {
            if (CompleteCallback != null)
            {
                OnSelectComplete();
            }
            else
            {
                OnSelectClose();
            }
        }
    }
}
