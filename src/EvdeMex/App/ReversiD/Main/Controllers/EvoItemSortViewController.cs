/*
 * Runs a radio-button menu for choosing the evolution item sort order. It builds one row per
 * EvolutionItemSort value and checks the current sort. A tap stores the sort at the tapped index
 * of EvoItemSortHelper.SORT_LIST in mActiveSort. Complete writes that choice to the helper's sort
 * cache before the base completion runs, so tapping rows without completing leaves the cache as it
 * was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using pumpkin.events;
using SakashoAPI;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary> EvoItemSortViewController クラスです。</summary>
    public class EvoItemSortViewController : RadioButtonMenuViewController
    {
		#region Field
		/// <summary>
		/// Holds the pending selection until Complete; it starts as the sort passed in.
		/// </summary>
		private EvolutionItemSort mActiveSort;
		#endregion
		
        #region Constructor
        public EvoItemSortViewController( DisplayObjectContainer container_mc, EvolutionItemSort activeSort ) : base( container_mc )
        {
			Title = "排序";
			mActiveSort = activeSort;
            SelectMenuInfoList = CreateList();
            FooterType = SelectMenuFooterType.COMPLETE;
        }
        #endregion

        #region Private Method
        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
			mActiveSort = EvoItemSortHelper.SORT_LIST[cell.Index];
			base.OnSelectMenuCell( cell );
		}
		
		protected override void OnSelectComplete()
		{
			// The cache is written before the base call, so the stored sort is already in place
			// when the base completion runs.
			EvoItemSortHelper.SetSortCache( mActiveSort );
			base.OnSelectComplete();
		}

        protected override DisplayObject CreateTitleIconAt(int index)
        {
			var sort = EvoItemSortHelper.SORT_LIST[index];
            switch( sort )
            {
                case EvolutionItemSort.RARITY:
                    return SelectMenuIconFactory.ItemRarity();

                case EvolutionItemSort.TYPE:
                    return SelectMenuIconFactory.ItemType();

                case EvolutionItemSort.NEW:
                    return SelectMenuIconFactory.New();

                default:
					// A sort value with no icon case logs an error with the row index and gets no
					// icon.
					Debug.LogError( "Invalid index >> " + index );
                    return null;
            }
        }

        private List<ISelectMenuInfo> CreateList()
        {
			var list = new List<ISelectMenuInfo>();
            // Rows follow the enum's declaration order, while selection and icons look up
            // SORT_LIST by row index, so the two orders have to match.
            foreach( EvolutionItemSort sort in Enum.GetValues(typeof(EvolutionItemSort)) )
            {
                var title = EvoItemSortHelper.GetSortTitle( sort );
			    // Exactly one row starts checked, the one equal to the sort passed in, provided
			    // that sort is a declared enum value.
			    var bChecked = (sort == mActiveSort);
				var info = new RadioButtonInfo( title, bChecked );
                list.Add( info );
			}
			return list;
        }
        #endregion
    }
}
