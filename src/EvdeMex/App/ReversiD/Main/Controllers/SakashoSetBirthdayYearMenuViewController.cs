/*
 * Runs a radio-button picker for a birth year, built like the month picker. It uses a fixed list
 * of 78 consecutive years starting at START_YEAR and falls back to DEFAULT_YEAR for input outside
 * that span. It checks the row for the active year, scrolls to that row when the view is added,
 * and updates ActiveYear from the tapped row.
 */
#region using
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using pumpkin.events;
using SakashoAPI;
#endregion // using

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary> SakashoSetBirthdayYearMenuViewController クラスです。</summary>
    public class SakashoSetBirthdayYearMenuViewController : RadioButtonMenuViewController
    {
        #region Constant
        private const int DEFAULT_YEAR = 2000;
        private const int START_YEAR = 1940;
        private const int END_YEAR = 2017;
        #endregion
		
        #region Constructor
        public SakashoSetBirthdayYearMenuViewController( DisplayObjectContainer container_mc, int activeYear ) : base( container_mc )
        {
            Title = "西元";
			// 78 years from START_YEAR end at START_YEAR + 77, which equals END_YEAR, so both ends
			// are included.
			YearList = Enumerable.Range( START_YEAR, 78 ).ToList();
			ActiveYear = activeYear;
			// Any year outside that span, for example 0, is replaced by DEFAULT_YEAR, which lies
			// inside it.
			if( !YearList.Contains( ActiveYear ) )
			{
				ActiveYear = DEFAULT_YEAR;
			}

            // Built after ActiveYear is settled, because CreateInfo reads it to choose the checked
            // row.
            SelectMenuInfoList = CreateList();
            FooterType = SelectMenuFooterType.COMPLETE;
        }
        #endregion

        #region Property
        public List<int> YearList { get; private set; }
        public int ActiveYear { get; private set; }
        #endregion

        #region Protected Method
        protected override void OnViewAdded()
        {
            base.OnViewAdded();
            // ActiveYear is always in YearList here, so the index runs from 0 for START_YEAR to 77
            // for END_YEAR.
            var index = YearList.IndexOf( ActiveYear );
            ScrollByIndex( index );
		}

        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
            // The row index equals the list index because CreateList maps YearList in order.
            ActiveYear = YearList[cell.Index];
            base.OnSelectMenuCell( cell );
        }
        #endregion

        #region Private Method

        private List<ISelectMenuInfo> CreateList() 
        {
			var list = YearList
                .Select( year => CreateInfo( year ) )
                .Cast<ISelectMenuInfo>()
                .ToList();
			return list;
        }

        private RadioButtonInfo CreateInfo( int year )
        {
            var title = year.ToString();
            // The title is the year written as a plain number, and only the row equal to
            // ActiveYear is checked.
            var info = new RadioButtonInfo( title, false ) { Checked = (year == ActiveYear) };
			return info;
        }
        #endregion
    }
}
