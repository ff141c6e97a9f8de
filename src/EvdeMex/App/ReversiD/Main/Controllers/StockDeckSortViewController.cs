/*
 * Radio-button menu for choosing how stock decks are sorted. SORT_LIST fixes the row order, so a
 * row index maps both to the sort value chosen and to the row's icon. The row matching the
 * starting sort is pre-selected, and pressing Complete saves the chosen sort to user prefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class StockDeckSortViewController : RadioButtonMenuViewController
    {
		/// <summary>
		/// Order here is the menu's row order. A new value also needs a case in CreateTitleIconAt,
		/// or its row gets a null icon.
		/// </summary>
		private static readonly List<StockDeckSort> SORT_LIST = new List<StockDeckSort> {
			StockDeckSort.SAVE_DATE,
			StockDeckSort.FAVORITE,
			StockDeckSort.TRIBE,
			StockDeckSort.LEADER,
			StockDeckSort.SAVED_GROUP,
			StockDeckSort.ALPHABET,
		};

		public StockDeckSortViewController (DisplayObjectContainer container_mc, StockDeckSort activeStockDeckSort) : base (container_mc) {
			Title = "排序";
			// Set before CreateList, because CreateInfo compares each row against it to decide the
			// pre-selection.
			ActiveStockDeckSort = activeStockDeckSort;
			SelectMenuInfoList = CreateList();
			FooterType = SelectMenuFooterType.COMPLETE;
		}
		
		public StockDeckSort ActiveStockDeckSort {
			get; private set;
		}

		public DeckValidator Validator {
			get; private set;
		}
		
		protected override void OnSelectMenuCell(SelectMenuCell cell) {
			// Updated on each tap but saved only in OnSelectComplete, so the saved value changes
			// only on completion.
			ActiveStockDeckSort = SORT_LIST [cell.Index];
			base.OnSelectMenuCell (cell);
		}
		
		protected override void OnSelectReset() {
			base.OnSelectReset ();
		}
		
		protected override void OnSelectComplete() {
			UserPrefs.SaveStockDeckSort (ActiveStockDeckSort);
			base.OnSelectComplete();
		}
		
		protected override DisplayObject DelegateCreateCell (int index, object reuseCell) {
			return  base.DelegateCreateCell (index , reuseCell);
		}

		protected override DisplayObject CreateTitleIconAt(int index) {
			// Indexes SORT_LIST with the same row index used for selection, keeping icons aligned
			// with rows.
			switch (SORT_LIST [index]) {
			case StockDeckSort.SAVE_DATE: return SelectMenuIconFactory.SaveDate ();
			case StockDeckSort.FAVORITE: return SelectMenuIconFactory.Favorite ();
			case StockDeckSort.TRIBE: return SelectMenuIconFactory.Tribe ();
			case StockDeckSort.LEADER: return SelectMenuIconFactory.Leader ();
			case StockDeckSort.SAVED_GROUP: return SelectMenuIconFactory.SavedGroup ();
			case StockDeckSort.ALPHABET: return SelectMenuIconFactory.Alphabet ();
			}
			return null;
		}

		private List<ISelectMenuInfo> CreateList() {
			var list = SORT_LIST.Select( sorttype =>
			                     	CreateInfo(sorttype)).Cast<ISelectMenuInfo>().ToList();
			
			return list;
		}

		private RadioButtonInfo CreateInfo( StockDeckSort sorttype) {
			// Exactly one row starts selected when the active sort is in SORT_LIST; otherwise none
			// is.
			var doselect = sorttype == ActiveStockDeckSort;
			var info = new RadioButtonInfo (DeckHelper.GetStockDeckSortTitle(sorttype), doselect);
			return info;
		}
    }
}
