/*
 * Shows a card list as a scrolling grid of four columns under a header that raises the sort and
 * filter callbacks. The owner supplies the list, the sort and the thumbnail factory through
 * delegate properties before calling BuildTable. The TableView then calls back DelegateNumOfCells,
 * DelegateCellRect and DelegateCreateCell to create or reuse cells for the visible rows. Cell
 * positions come from the index and a fixed scaled cell size. An empty-list message appears
 * whenever the count is zero. When a positive load delay is given, asset ids of displayed cards
 * are counted and unused assets are unloaded once the count passes a threshold.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardBoxView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Number of distinct asset ids counted in UpdateCard before STResources.UnloadUnusedAssets
		/// is called and the set is cleared.
		/// </summary>
		public static readonly int UNLOAD_UNUSED_ASSETS_THRESHOLD = 300;
		public static readonly float PSD_TABLE_WIDTH;
		private float mPieceLoadMaxDelaySeconds;
		private bool mUseUnloadunusedAssets;
		private HashSet<string> mDisplayAssetList = new HashSet<string>();

		public Action<float> ScrollCallback { set; get; }

		public Action<int, CardThumbnail> DelegateAppearCard { set; get; }

		public Func<List<ImmutableCardModel>> DelegateCardList { set; get; }

		public Func<CardSort> DelegateCardSort { set; get; }

		public Func<int, CardThumbnail> DelegateCreateCard { set; get; }

		public Action SelectSortCallback { set; get; }
		public Action SelectFilterCallback { set; get; }

		public bool HeaderHidden
		{
			set { mHeader_mc.visible = !value; }
			get { return !mHeader_mc.visible; }
		}

		private int mMaxCol = 4;

		// 拡大率(SP解像度)
		private float mResizedScale = ReversiD.Utils.LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

		private Rect mContentRect;
		private CardBoxHeader mHeader_mc;
		private TableView mTableView_mc;
		private MovieClip mMessage_mc;
		private MovieClip mEmptyMessage_mc;
		private Rect mRectPerCard = Rect.zero;

		static CardBoxView()
		{
			int psd_table_x = 35;
			// Table width in the 1024-wide design: 1024 - 35 * 2 = 954.
			PSD_TABLE_WIDTH = 1024f - (psd_table_x * 2);
		}

		public CardBoxView(Rect contentRect, float pieceLoadMaxDelaySeconds = 0.0f)
		{
			TextureManager.instance.dynamicMaterialPurgeTrigger = Int32.MaxValue;
			mPieceLoadMaxDelaySeconds = pieceLoadMaxDelaySeconds;
			// Asset unloading in UpdateCard runs only when a positive piece load delay was given.
			mUseUnloadunusedAssets = pieceLoadMaxDelaySeconds > 0.0f;

			// Table Contents
			mContentRect = contentRect;

			// 1カードあたりのサイズ
			mRectPerCard.width = 237f;
			mRectPerCard.height = 200f;
			// Cells are 237x200 in design units; at a scale of 0.75 they become 177.75x150.
			mRectPerCard.width *= mResizedScale;
			mRectPerCard.height *= mResizedScale;

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			RemoveTableView();
			RemoveEmptyMessage();
			RemoveHeader();
			ScrollCallback = null;
			base.Destroy();
		}

		public void BuildTable(bool isFiltered)
		{
			// A null list, unlike an empty one, removes the table, shows the empty message and
			// leaves the header's sort and filter state untouched.
			if (DelegateCardList() == null)
			{
				RemoveTableView();
				AddEmptyMessage();
				return;
			}
			AddTableView();

			mHeader_mc.CardSort = DelegateCardSort();
			mHeader_mc.HighlightFilter(isFiltered);
		}

		/// <summary>
		/// Rebuilds the table without changing the filter highlight, unlike BuildTable.
		/// </summary>
		public void ReloadTable()
		{
			AddTableView();
			mHeader_mc.CardSort = DelegateCardSort();
		}

		public void ScrollTo(string uqId)
		{
			var cards = DelegateCardList();
			if (cards == null) return;

			int index = -1;
			// Takes the first card whose UqId matches and skips null entries; no match leaves the
			// scroll position as it is.
			for (int i = 0; i < cards.Count; i++)
			{
				var card = cards[i];
				if (card != null && card.UqId == uqId)
				{
					index = i;
					break;
				}
			}
			if (index < 0) return;

			Rect cellRect = DelegateCellRect(index);

			// Scroll positions are negative going down. For example, index 9 with 150-high rows is
			// row 2 at y 300, which gives ScrollY = -320.
			mTableView_mc.ScrollY = -cellRect.y - 20;
		}

		public void ScrollToTop()
		{
			// OnScroll reads any positive position as row 0.
			mTableView_mc.ScrollY = Single.MaxValue;
		}

		public void ScrollTo(float toY)
		{
			mTableView_mc.ScrollY = toY;
		}

		public void ReloadVisibleThumbnails()
		{
			UpdateContentSize();
			mTableView_mc.ReloadVisibleCells();
			UpdateEmptyMessage();
		}

		public void ReloadVisibleThumbnailAtIndex(int index)
		{
			// Only a thumbnail that is currently visible is refreshed; an off-screen index changes
			// nothing here.
			foreach (var thumbnail in VisibleThumbnails)
			{
				if (thumbnail.Index == index) UpdateCard(index, thumbnail);
			}
			UpdateEmptyMessage();
		}

		public CardThumbnail[] VisibleThumbnails
		{
			get
			{
				var visibles = mTableView_mc.VisibleCells;
				var ret = new CardThumbnail[visibles.Count];
				int i = 0;
				foreach (var child in visibles)
				{
					// Any visible cell that is not a CardThumbnail leaves a null entry in the
					// array.
					ret[i++] = child as CardThumbnail;
				}
				return ret;
			}
		}

		public CardThumbnail[] GetVisibleThumbnails()
		{
			return VisibleThumbnails;
		}

		public void AddHeaderAssistButton(Action callback)
		{
			mHeader_mc.AddAssistButton(callback);
		}

		public void HighlightAssistButton(bool highlight)
		{
			// The header is null after Destroy, so this call then does nothing.
			if (mHeader_mc == null) return;
			mHeader_mc.HighlightAssist(highlight);
		}

		public void UpdateMessage(string linkageName)
		{
			RemoveMessage();
			if (linkageName == null) return;

			mMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, linkageName);
			this.addChild(mMessage_mc);
			Scale(mMessage_mc, ReversiD.Utils.LayoutUtils.MIN_SCALE);
			this.addChild(mMessage_mc);
			mMessage_mc.x = ReversiD.Utils.LayoutUtils.STAGE_W * 0.50f;
			var rect = this.GetTableRect();
			float OFFSET = 20f * mMessage_mc.scaleX;
			// Places the message so its y is the table bottom minus half its height minus 20
			// scaled units.
			mMessage_mc.y = rect.yMax - mMessage_mc.height * 0.5f - OFFSET;
		}

		public void AddLeftItem(DisplayObject item_mc, string txt)
		{
			mHeader_mc.AddLeftItem(item_mc, txt);
		}
		#region Layout

		protected override void Layout()
		{
			base.Layout();
			Scale(mHeader_mc, ReversiD.Utils.LayoutUtils.SCALE_X); // SPサイズに合わせる
			mHeader_mc.y = mContentRect.y - 1; // 微調整
		}

		/// <summary>
		/// テーブル全体の描画範囲
		/// </summary>
		/// <returns>The table rect.</returns>
		private Rect GetTableRect()
		{
			Rect rect = mContentRect;
			// While the header is shown, the table starts below it, using the header height
			// without its shadow.
			if (!this.HeaderHidden)
			{
				rect.y += mHeader_mc.HeightExludeShadow;
				rect.height -= mHeader_mc.HeightExludeShadow;
			}
			return rect;
		}

		#endregion
		#region Child Components

		private void AddChildren()
		{
			AddAsset(null);
			AddHeader();
		}

		private void RemoveMessage()
		{
			if (mMessage_mc != null)
			{
				this.removeChild(mMessage_mc);
				mMessage_mc = null;
			}
		}

		private void AddHeader()
		{
			mHeader_mc = new CardBoxHeader(
				() =>
				{
					if (SelectFilterCallback != null) SelectFilterCallback();
				},
				() =>
				{
					if (SelectSortCallback != null) SelectSortCallback();
				}
			);
			mAsset_mc.addChild(mHeader_mc);
			mHeader_mc.PossessionCardHidden = true;
		}

		private void RemoveHeader()
		{
			if (mHeader_mc == null) return;
			mHeader_mc.Destroy();
			mAsset_mc.removeChild(mHeader_mc);
			mHeader_mc = null;
		}

		#endregion
		#region Table

		private void AddTableView()
		{
			// Any previous table is destroyed first, so each call starts with a new TableView.
			RemoveTableView();

			var rect = GetTableRect();
			float paddedModuleWidth = rect.width;
			// Narrows the table to 954/1024 of the width and centers it; for example, 768 becomes
			// 715.5 with x moved by 26.25.
			rect.width *= PSD_TABLE_WIDTH / 1024.0f;
			rect.x += (paddedModuleWidth - rect.width) * 0.5f;

			float TABLE_PADDING_TOP = (40f * mResizedScale);
			float TABLE_PADDING_BOTTOM = (40f * mResizedScale);
			float TABLE_CELL_SPACING = (40f * mResizedScale);
			mTableView_mc = new TableView(rect.width, rect.height,
				TABLE_PADDING_TOP, TABLE_PADDING_BOTTOM, TABLE_CELL_SPACING);
			// Index 0 keeps the table behind the header and the messages.
			this.addChildAt(mTableView_mc, 0);
			mTableView_mc.x = rect.x;
			mTableView_mc.y = rect.y;

			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			mTableView_mc.ScrollCallback = OnScroll;

			// The content size is set before the visible cells are loaded, so the table knows the
			// full height.
			UpdateContentSize();

			mTableView_mc.ReloadVisibleCells();
			mTableView_mc.ScrollBarX = rect.width;
			mTableView_mc.MaskEnabled = true;
			UpdateEmptyMessage();
		}

		private void RemoveTableView()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				this.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}

		public bool MaskEnabled
		{
			get
			{
				if (mTableView_mc == null) { return false; }
				return mTableView_mc.MaskEnabled;
			}
			set
			{
				if (mTableView_mc == null) { return; }
				mTableView_mc.MaskEnabled = value;
			}
		}

		#endregion
		#region Card

		private void UpdateCard(int index, CardThumbnail thumbnail)
		{
			var card = GetCardByIndex(index);
			CardSort CardSort = DelegateCardSort();

			if (thumbnail != null)
			{
				if (mUseUnloadunusedAssets)
				{
					// The previous character material is unloaded before the thumbnail is reused
					// for another card.
					thumbnail.UnloadCharaMaterial();
					mDisplayAssetList.Add(card.AssetId);
					if (mDisplayAssetList.Count > UNLOAD_UNUSED_ASSETS_THRESHOLD)
					{
						STResources.UnloadUnusedAssets();
						mDisplayAssetList.Clear();
					}
				}
				// The SKILL1 and SKILL2 sorts both show thumbnails in the SKILL_AND_COMBO mode.
				if (CardSort == CardSort.SKILL1 || CardSort == CardSort.SKILL2)
				{
					thumbnail.Update(card, CardSort.SKILL_AND_COMBO, mPieceLoadMaxDelaySeconds);
				}
				else
				{
					thumbnail.Update(card, CardSort, mPieceLoadMaxDelaySeconds);
				}
				if (DelegateAppearCard != null) { DelegateAppearCard(index, thumbnail); }
			}
		}

		private ImmutableCardModel GetCardByIndex(int index)
		{
			// An index outside the current count gives null.
			if (index < 0 || index >= DelegateNumOfCells()) { return null; }
			return DelegateCardList()[index];
		}

		private int DelegateNumOfCells()
		{
			var cards = DelegateCardList();
			if (cards == null) { return 0; }
			return DelegateCardList().Count;
		}

		private Rect DelegateCellRect(int index)
		{
			// mRectPerCard is a shared field that is overwritten on each call; Rect is a struct,
			// so callers get a copy.
			var position = CalculateCellPosition(index);
			mRectPerCard.x = position.x;
			mRectPerCard.y = position.y;
			return mRectPerCard;
		}

		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			CardThumbnail card = null;
			// With no cell to reuse, a new scaled thumbnail is made; otherwise the recycled one is
			// bound to the new index.
			if (reuseCell == null)
			{
				card = CreateCard(index);
			}
			else
			{
				card = reuseCell as CardThumbnail;
			}
			// カードを更新する
			card.Index = index;
			UpdateCard(index, card);
			return card;
		}

		private void UpdateContentSize()
		{
			Vector2 size = mTableView_mc.ContentSize;
			// Height is the bottom of the last cell: 10 cards in 4 columns put index 9 in row 2,
			// so yMax = 300 + 150 = 450 at 150-high rows. With 0 cards, index -1 maps to position
			// zero and yields one cell height.
			size.y = DelegateCellRect(DelegateNumOfCells() - 1).yMax;
			mTableView_mc.ContentSize = size;
		}

		private CardThumbnail CreateCard(int index)
		{
			var thumbnail = DelegateCreateCard(index);
			Scale(thumbnail, mResizedScale);
			return thumbnail;
		}

		private Vector2 CalculateCellPosition(int index)
		{
			if (index < 0) { return Vector2.zero; }

			int x = index % mMaxCol;
			// Integer division already truncates, so index 9 gives column 1, row 2.
			int y = Mathf.FloorToInt(index / mMaxCol);

			Vector2 result = new Vector2(x * mRectPerCard.width, y * mRectPerCard.height);
			return result;
		}

		#endregion
		#region Event Handlers

		private void OnScroll(float now)
		{
			// Positive positions count as 0. For example, now = -400 with 150-high rows gives row
			// 2 and a start index of 8.
			float posY = (now > 0 ? 0 : now * -1);
			int startRowIndex = Mathf.FloorToInt(posY / mRectPerCard.height);

			mTableView_mc.StartIndex = startRowIndex * mMaxCol;

			if (ScrollCallback != null) ScrollCallback(now);
		}

		#endregion
		#region EmptyMessage

		private void UpdateEmptyMessage()
		{
			// The count is also zero when the card list is null.
			if (DelegateNumOfCells() == 0)
			{
				AddEmptyMessage();
			}
			else
			{
				RemoveEmptyMessage();
			}
		}

		private void AddEmptyMessage()
		{
			// Does nothing if the message is already shown, so repeated calls never stack
			// messages.
			if (mEmptyMessage_mc != null) return;

			mEmptyMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "EmptyCardText");
			Scale(mEmptyMessage_mc, mResizedScale);
			mEmptyMessage_mc.x = ReversiD.Utils.LayoutUtils.STAGE_W * 0.50f;
			var rect = GetTableRect();
			// Centered horizontally on the stage and vertically in the table area.
			mEmptyMessage_mc.y = rect.center.y;
			this.addChild(mEmptyMessage_mc);
		}

		private void RemoveEmptyMessage()
		{
			if (mEmptyMessage_mc == null) return;
			this.removeChild(mEmptyMessage_mc);
			mEmptyMessage_mc = null;
		}
		#endregion
	}
}
