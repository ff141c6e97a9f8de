/*
 * Runs a season picker that lists one row per season report in the given list, in list order, each
 * with the same season icon. The row whose season matches the current report gets an in-progress
 * marker added to its name. The footer only closes the menu.
 */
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
    /// <summary> SeasonReportMenuViewController クラスです。</summary>
    public class SeasonReportMenuViewController : SelectMenuViewController
    {
        #region Constructor
        public SeasonReportMenuViewController( DisplayObjectContainer container_mc, ISeasonReport currentSeasonReport, ImmutableSeasonReportListModel seasonReportList ) : base( container_mc )
        {
            Title = "賽季選擇";
            SetList( currentSeasonReport, seasonReportList );
            FooterType = SelectMenuFooterType.CLOSE;
        }
        #endregion

        #region Private Method
        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
			base.OnSelectMenuCell( cell );
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell( index, reuseCell );
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return SelectMenuIconFactory.Season();
        }

		private void SetList( ISeasonReport current, ImmutableSeasonReportListModel list )
		{
			// Starts a fresh list on each call, so the rows reflect only the given reports.
			SelectMenuInfoList = new List<ISelectMenuInfo>();

			var index = 0;
			foreach( ImmutableSeasonReportModel seasonReportModel in list )
			{
				var title = seasonReportModel.DisplaySeasonName;
				// A null current report marks no row. Matching is by Season value, so every report
				// with that season gets the marker.
				if( current != null && current.Season == seasonReportModel.Season )
				{
					title += "[進行中]";
				}

				// Rows cannot be checked; the marker in the title is the only sign of the current
				// season.
				var info = new SelectMenuInfo( title, CheckableType.UNKNOWN, false );
				SelectMenuInfoList.Add( info );
				index++;
			}
		}
        #endregion
    }
}
