/*
 * Runs a radio-button picker for a birth month. The constructor builds the months 1 to 12, falls
 * back to DEFAULT_MONTH when the given month is not among them, and checks the matching row. When
 * the view is added it scrolls to that row, and a tap stores the tapped row's month in
 * ActiveMonth.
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
    /// <summary> SakashoSetBirthdayMonthMenuViewController クラスです。</summary>
    public class SakashoSetBirthdayMonthMenuViewController : RadioButtonMenuViewController
    {
        #region Constant
        private const int DEFAULT_MONTH = 1;
        #endregion
		
        #region Constructor
        public SakashoSetBirthdayMonthMenuViewController( DisplayObjectContainer container_mc, int activeMonth ) : base( container_mc )
        {
            Title = "月";
            MonthList = Enumerable.Range( 1, 12 ).ToList();
            ActiveMonth = activeMonth;
            // For example, an activeMonth of 0 or 13 is not in the list, so ActiveMonth becomes 1
            // and row 0 is checked.
            if( !MonthList.Contains( ActiveMonth ) ) 
            {
                ActiveMonth = DEFAULT_MONTH;
            }

            // Built after ActiveMonth is settled, because CreateInfo reads it to choose the
            // checked row.
            SelectMenuInfoList = CreateList();
            FooterType = SelectMenuFooterType.COMPLETE;
        }
        #endregion

        #region Property
        public List<int> MonthList { get; private set; }
        public int ActiveMonth { get; private set; }
        #endregion

        #region Protected Method
        protected override void OnViewAdded()
        {
            base.OnViewAdded();
            // ActiveMonth only ever takes values from MonthList, so IndexOf finds a row; month 5
            // gives index 4.
            var index = MonthList.IndexOf( ActiveMonth );
            ScrollByIndex( index );
		}

        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
            // The row index equals the list index because CreateList maps MonthList in order.
            ActiveMonth = MonthList[cell.Index];
            base.OnSelectMenuCell( cell );
        }
        #endregion

        #region Private Method
        private List<ISelectMenuInfo> CreateList() 
        {
			var list = MonthList
                .Select( month => CreateInfo( month ) )
                .Cast<ISelectMenuInfo>()
                .ToList();
			return list;
        }

        private RadioButtonInfo CreateInfo( int month )
        {
            var title = month.ToString();
            // The title is the plain number, for example "7", and only the row equal to
            // ActiveMonth is checked.
            var info = new RadioButtonInfo( title, false ) { Checked = (month == ActiveMonth) };
			return info;
        }
        #endregion
    }
}
