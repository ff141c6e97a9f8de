/*
 * Runs a second-level filter menu that shows the options of one IFilterInfo and leaves all filter
 * state to it. Rows come from its SecondList and icons from CreateSecondIconAt. Reset calls the
 * filter's Reset and Complete calls its Save, each before the base handling.
 */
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
    /// <summary> FilterViewController クラスです。</summary>
    public class FilterViewController : SelectMenuViewController
    {
        #region Constructor
        public FilterViewController( DisplayObjectContainer container_mc, string title, IFilterInfo filterInfo ) : base( container_mc )
        {
			FilterInfo = filterInfo;
			Title = title;
            SelectMenuInfoList = filterInfo.SecondList;
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }
        #endregion

        #region Property
        public IFilterInfo FilterInfo { get; private set; }
		#endregion

        #region Private Method
		protected override void OnSelectReset()
        {
			// Clears this one filter's choices, not those of the other filters in the parent list.
			FilterInfo.Reset();
			base.OnSelectReset();
		}

        protected override void OnSelectComplete()
        {
            // Saving happens only on Complete; MultiFilterViewController's completion callback
            // then returns to the first-level list.
            FilterInfo.Save();
			base.OnSelectComplete();
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell( index, reuseCell );
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
			return FilterInfo.CreateSecondIconAt( index );
		}
        #endregion
    }
}
