/*
 * Runs the first-level filter menu, where each row stands for one filter in an IFilterInfoList.
 * Tapping a row hides this view and opens a FilterViewController for that filter in the same
 * container. When that child completes, it is destroyed, this view is shown again and its cells
 * reload, so the right-hand icons show the newly checked options. Appear records the checked
 * indices once, and IsUpdatedState compares the current state against that snapshot to tell
 * whether the filters changed while the menu was open. Reset clears every filter through ResetAll.
 */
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

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary> MultiFilterViewController クラスです。</summary>
    public class MultiFilterViewController : SelectMenuViewController
    {
        #region Field
        /// <summary>
        /// The open second-level menu, or null; at most one exists at a time.
        /// </summary>
        private FilterViewController mSecondController;
		/// <summary>
		/// A snapshot of the checked indices for each filter. It is taken on the first Appear only,
		/// so a later Appear keeps the original baseline.
		/// </summary>
		private List<List<int>> mStartCheckedIndexList;
        #endregion
        
        #region Constructor
        public MultiFilterViewController( DisplayObjectContainer container_mc, IFilterInfoList filterInfoList ) : base( container_mc )
        {
			Title = "過濾";
			FilterInfoList = filterInfoList;
            SelectMenuInfoList = FilterInfoList.GetFirstInfoList();
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }
        #endregion

        #region Property
        public IFilterInfoList FilterInfoList { get; private set; }
		#endregion
		
        #region Public Method
        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
			base.Appear( animated, destinationContent, navigationOptions );
			if( mStartCheckedIndexList == null )
			{
				mStartCheckedIndexList = FilterInfoList.GetCheckedIndexList();
			}
        }

	    public override void Destroy()
	    {
	        DestroySecondController();
	        base.Destroy();
	    }
		
		public bool IsUpdatedState()
		{
			// Without a filter list there is nothing to compare, so it reports no change.
			if( FilterInfoList == null )
			{
				return false;
			}
			var isEqualState = FilterInfoList.IsEqualState( mStartCheckedIndexList );
			return !isEqualState;
		}

		protected override void OnSelectReset()
        {
			FilterInfoList.ResetAll( true );
			base.OnSelectReset();
		}

        protected override void OnSelectComplete()
        {
            base.OnSelectComplete();
        }

        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
            AppearSecondController( cell.Index );
            base.OnSelectMenuCell( cell );
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
			var cell = base.DelegateCreateCell( index, reuseCell );
			// The base cell is returned as a SelectMenuCell, so a cell of any other type comes
			// back as null.
			return cell as SelectMenuCell;
        }

		protected override int GetRightIconsCountAtIndex(int index)
		{
			// The count is the length of the full checked-icon list built for the row, the same
			// list CreateRightIconListAtIndex returns.
			var list = FilterInfoList.CreateCheckedIconList( index );
			return list.Count;
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			return FilterInfoList.CreateTitleIcon( index );
		}

		protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
		{
			return FilterInfoList.CreateCheckedIconList( index );
		}

        private void AppearSecondController( int index )
        {
			mView_mc.visible = false;
			var filterInfo = FilterInfoList.GetFilterInfoAtIndex( index );
            // The child reuses this menu's Title and works directly on the filter object taken
            // from the list.
            mSecondController = new FilterViewController( mContainer_mc, Title, filterInfo );
            mSecondController.CanSkipLoadAssets = true;
            mSecondController.Appear( true );
            mSecondController.CompleteCallback = () => 
            {
                Back();
            };
        }

        /// <summary>
        /// Destroys the child before showing this view again, then reloads the cells so the check
        /// icons reflect the child's changes.
        /// </summary>
        private void Back()
        {
            DestroySecondController();
            mView_mc.visible = true;
            ReloadVisibleCells();
        }

        private void DestroySecondController()
        {
            // The null check lets Destroy run whether or not a child is open.
            if( mSecondController != null )
            {
                mSecondController.Disappear( true );
                mSecondController.Destroy();
                mSecondController = null;
            }
        }
        #endregion
    }
}
