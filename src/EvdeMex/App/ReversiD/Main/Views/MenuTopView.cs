/*
 * Builds the scrolling main menu as a TableView of MenuCell rows, in the order fixed by InitMenus.
 * Entries with Content.UNKNOWN act as border separators and are given the border height instead of
 * the cell height. The table asks this view for its row count, each row's rect and each row's cell
 * through three delegates. A tapped row reports its Content through the selection callback. When a
 * top banner model is present, the banner and a leading border are also placed above the rows, and
 * the first row's offset leaves room for it.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

public class MenuTopView : AppDisplayObjectContainer {
	// ========================================
	private Action<Content> mSelectedCallback;
	private ImmutableMenuTopBannerModel mTopBanner;
	private List<KeyValuePair<Content, string>> mMenus;
	private Rect mContentRect;
	private float mCellStartOffsetY;
	private float mResizedScale;
	private Rect mRectPerCell;
	private MenuTopBanner mTopBanner_mc  = null;
	private TableView mTableView_mc = null;

	// ========================================
	public MenuTopView(Rect contentRect, float resizedScale, ImmutableMenuTopBannerModel banner, Action<Content> selectedCallback) {
		mContentRect = contentRect;
		mResizedScale = resizedScale;
		mTopBanner = banner;
		mTopBanner = null;
		mSelectedCallback = selectedCallback;

		// Order matters: InitLayoutInfo sets the start offset from mTopBanner, and AddTableView
		// reads mMenus and DelegateCellRect, so the menus must exist before the children are
		// added.
		InitLayoutInfo();
		InitMenus();
		AddChildren();
		Layout();
	}

	public override void Destroy() {
		RemoveTableView();
		mMenus = null;
		mSelectedCallback = null;
		base.Destroy();
	}

	public void ScrollTo(float toY) {
		mTableView_mc.ScrollY = toY;
	}

	/// <summary>
	/// Updated by the table's ScrollCallback, so it follows user scrolling as well as ScrollTo.
	/// </summary>
	public float ScrollY { get; private set; }

	public void Update() {
		mTableView_mc.ReloadVisibleCells();
	}

	private int DelegateNumOfCells() {
		return mMenus.Count;
	}

	/// <summary>
	/// Walks every entry up to index, summing the heights of the earlier entries into y. The height
	/// of the last entry visited becomes the row height. Example with scale 2 and entries [cell,
	/// cell, border]: index 2 gets y = 2*CELL_SIZE.y*2 + mCellStartOffsetY and height
	/// BORDER_SIZE.y*2. x and width come from InitLayoutInfo and are shared by every row.
	/// </summary>
	private Rect DelegateCellRect(int index) {
		float sizeY = 0.0f;

		mRectPerCell.y = 0.0f;
		for(int i = 0; i <= index; ++i) {
			KeyValuePair<Content, string> keyValue = mMenus[i];
			Content content = keyValue.Key;
			if(content == Content.UNKNOWN) {
				sizeY = MenuCell.BORDER_SIZE.y * mResizedScale;
			}else {
				sizeY = MenuCell.CELL_SIZE.y * mResizedScale;
			}

			if(i < index) {
				mRectPerCell.y += sizeY;
			}
		}

		// Shifts every row below the top area reserved in InitLayoutInfo.
		mRectPerCell.y += mCellStartOffsetY;
		mRectPerCell.height = sizeY;

		return mRectPerCell;
	}

	private DisplayObject DelegateCreateCell(int index, object reuseCell) {
		MenuCell cell = null;
		if(reuseCell == null) {
			// The lambda reads cell.Menu when tapped instead of capturing index, so a reused cell
			// reports the entry it was last bound to.
			cell = new MenuCell((sender) => {
				mSelectedCallback(cell.Menu.Key);
			});
			// Scaling is applied only to new cells; reused cells keep the scale they were given
			// when created.
			Scale(cell, mResizedScale);
		}else {
			cell = reuseCell as MenuCell;
		}

		cell.Index = index;
		cell.Update(mMenus[index], false);
		return cell as DisplayObject;
	}

	private void AddChildren() {
		AddAsset();
		AddTableView();
	}

	private void AddTableView() {
		// Clears any earlier table and banner, so calling this again does not stack tables.
		RemoveTableView();

		float bottomPadding = 20.0f * mResizedScale;
		float topPadding = 20.0f * mResizedScale;
		mTableView_mc = new TableView(mContentRect.width, mContentRect.height, bottomPadding, topPadding);
		// Centres the table horizontally on the stage, not inside mContentRect.
		mTableView_mc.x = (LayoutUtils.STAGE_W - mContentRect.width) * 0.5f;
		mTableView_mc.y = mContentRect.y;
		mTableView_mc.ScrollCallback = (y) => {
			ScrollY = y;
		};
		mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
		mTableView_mc.DelegateCellRect = DelegateCellRect;
		mTableView_mc.DelegateCreateCell = DelegateCreateCell;

		mAsset_mc.addChild(mTableView_mc);

		// The border is inserted at index 0, so it becomes the first row and sits between the
		// banner and the menu rows.
		if(mTopBanner != null) {
			AddTopBanenr();
			AddBorder(true);
		}

		Vector2 size = mTableView_mc.ContentSize;
		// Content height is the bottom of the last row, which already includes mCellStartOffsetY.
		size.y = DelegateCellRect(mMenus.Count - 1).yMax;
		mTableView_mc.ContentSize = size;
		mTableView_mc.ReloadVisibleCells();
	}

	private void RemoveTableView() {
		// The banner is an item of the table, so it is destroyed together with the table.
		RemoveMenuTopBanner();

		if(mTableView_mc != null) {
			mTableView_mc.Destroy();
			mAsset_mc.removeChild(mTableView_mc);
			mTableView_mc = null;
		}
	}

	private void InitLayoutInfo() {
		// Example: with no banner and scale 2, rows start at (0 + 15) * 2 = 30.
		float topSizeY = (mTopBanner != null) ? mTopBanner.Height : 0.0f;
		topSizeY += 15.0f;
		topSizeY *= mResizedScale;
		mCellStartOffsetY = topSizeY;

		float sizeX = MenuCell.CELL_SIZE.x * mResizedScale;
		float sizeY = MenuCell.CELL_SIZE.y * mResizedScale;
		// Centres each cell inside the content width.
		float offsetX = (mContentRect.width - sizeX) * 0.5f;

		mRectPerCell = new Rect(offsetX, 0, sizeX, sizeY);
	}

	private void InitMenus() {
		mMenus = new List<KeyValuePair<Content, string>>();
		AddMenu(Content.USER_INFO,  "MenuCellLabel_UserInfo");
		// The QR entry is left out while InReview is true, and the star piece entry appears only
		// when purchasing is enabled. This changes the count and the positions of later rows.
		if(!ApplicationUtils.InReview) {
			AddMenu(Content.ICAN_PACK,  "MenuCellLabel_QR");
		}
		AddMenu(Content.ICAN_BIND_ACCOUNT, "MenuCellLabel_GyakutenChannel");
		AddMenu(Content.ICAN_BIND_PHONE, "MenuCellLabel_ChangeDevice");
		AddBorder();

		AddMenu(Content.REFERENCE, "MenuCellLabel_PictureBook");
		AddMenu(Content.FAVORITE,  "MenuCellLabel_Favorite");
		AddBorder();

		AddMenu(Content.FRIEND_LIST,         "MenuCellLabel_Friends");
		AddMenu(Content.FRIEND_REQUEST_LIST, "MenuCellLabel_FriendRequests");
		AddMenu(Content.FRIEND_APPLY,        "MenuCellLabel_FriendApply");
		AddBorder();

		AddMenu(Content.GIFTBOX,  "MenuCellLabel_GiftBox");
		AddMenu(Content.MESSAGES, "MenuCellLabel_Messages");
		AddBorder();

		if(ApplicationUtils.EnanbledPurchaseStarPiece) {
			AddMenu(Content.PURCHASE_STAR_PIECE, "MenuCellLabel_StarPiece");
		}
		AddMenu(Content.RECOVERY_STAMINA, "MenuCellLabel_StaminaRecovery");
		AddMenu(Content.ADD_MAX_BOX_SLOT, "MenuCellLabel_AddMaxBoxSlot");
		AddBorder();

		AddMenu(Content.WEBVIEW_NEWS, "MenuCellLabel_News");
		AddBorder();

		AddMenu(Content.WEBVIEW_INTRODUCE_CAMPAIGN, "MenuCellLabel_IntroduceCampaign");
		AddBorder();
		
		AddMenu(Content.TITLE, "MenuCellLabel_BackTitle");
	}

	/// <summary>
	/// With toFirst the entry is inserted at index 0, which shifts every existing row down by one.
	/// </summary>
	private void AddMenu(Content content, string linkageName, bool toFirst = false) {
		KeyValuePair<Content, string> keyValue = new KeyValuePair<Content, string>(content, linkageName);
		if(toFirst) {
			mMenus.Insert(0, keyValue);
		}else {
			mMenus.Add(keyValue);
		}
	}

	private void AddBorder(bool toFirst = false) {
		AddMenu(Content.UNKNOWN, "MenuCell_Border", toFirst);
	}

	private void AddTopBanenr() {
		mTopBanner_mc = new MenuTopBanner(mTopBanner);
		mTableView_mc.AddItem(mTopBanner_mc);
		// Scaling happens before centring, so the x position uses the scaled width.
		Scale(mTopBanner_mc, mResizedScale);

		mTopBanner_mc.x = (mContentRect.width - mTopBanner_mc.width) * 0.5f;

		UIShiftDownButton.Create(mTopBanner_mc, (sender) => {
			mSelectedCallback(Content.WEBVIEW_MENU_BANNER);
		});
	}

	private void RemoveMenuTopBanner() {
		if(mTopBanner_mc != null) {
			mTopBanner_mc.Destroy();
			mTopBanner_mc = null;
		}
	}
}
}
