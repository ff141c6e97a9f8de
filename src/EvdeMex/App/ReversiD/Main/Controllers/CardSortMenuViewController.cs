using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Radio menu choosing how a card list is sorted. The rows follow the sort list given, and the
	/// row of the active sort starts checked. The choice is read from ActiveCardSort once the menu
	/// completes; saving it is left to the caller.
	/// </summary>
	public class CardSortMenuViewController : RadioButtonMenuViewController
	{
		private List<CardSort> mSortList;

		/// <summary>
		/// The active sort is set before the list is built, because each row compares against it
		/// to decide whether it starts checked.
		/// </summary>
		public CardSortMenuViewController(DisplayObjectContainer container_mc, List<CardSort> sortList, CardSort activeCardSort) : base(container_mc)
		{
			Title = "排序";
			mSortList = sortList;
			ActiveCardSort = activeCardSort;
			SelectMenuInfoList = CreateList();
			FooterType = SelectMenuFooterType.COMPLETE;
		}

		public CardSort ActiveCardSort {
			get; private set;
		}

		protected override void OnSelectMenuCell(SelectMenuCell cell)
		{
			ActiveCardSort = mSortList[cell.Index];
			base.OnSelectMenuCell(cell);
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			switch (mSortList[index]) {
			case CardSort.RARITY: return SelectMenuIconFactory.Rarity();
			case CardSort.COST: return SelectMenuIconFactory.Cost();
			case CardSort.ELEMENT: return SelectMenuIconFactory.Tribe();
			case CardSort.TYPE: return SelectMenuIconFactory.CardType();
			case CardSort.FAVORITE: return SelectMenuIconFactory.Favorite();
			case CardSort.GETTIME: return SelectMenuIconFactory.New();
			case CardSort.SKILL1: return SelectMenuIconFactory.Skill();
			case CardSort.SKILL2: return SelectMenuIconFactory.ComboSkill();
			}
			// Sorts with no icon of their own show the row without one.
			return null;
		}

		private List<ISelectMenuInfo> CreateList()
		{
			return mSortList.Select(sort => new RadioButtonInfo(CardSortHelper.GetSortLabel(sort), sort == ActiveCardSort))
				.Cast<ISelectMenuInfo>().ToList();
		}
	}
}
