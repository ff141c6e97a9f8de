/*
 * Runs the top-level deck assist menu, which has one row per entry in DeckAssistFactory.TITLE_LIST
 * and keeps two chosen values: a cost and a deck master. Tapping a row hides this view and opens a
 * child menu for that row's assist type in the same container. When the child completes, its
 * CompleteCallback copies the chosen value back, destroys the child, shows this view again and
 * reloads the cells, so the right-hand icons reflect the new value. Only one child is held at a
 * time, and Destroy tears it down before the base class does. Reset sets both values back to their
 * unset markers, 0 and DeckMaster.UNKNOWN.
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
using LitJson;
using SakashoAPI;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
#endregion // using

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// Class DeckAssistTopMenuViewController.
    /// </summary>
    public class DeckAssistTopMenuViewController : SelectMenuViewController
    {
        #region Field
        /// <summary>
        /// The child menu now shown, or null. PresentCost or PresentDeckMaster sets it, and
        /// DestroyDeckAssistMenuViewController clears it.
        /// </summary>
        private SelectMenuViewController mDeckAssistMenuViewController;
        /// <summary>
        /// May be null, in which case PresentDeckMaster passes a null card list to the deck master
        /// menu.
        /// </summary>
        private DeckValidator mDeckValidator;
        #endregion

        #region Constructor
        public DeckAssistTopMenuViewController(DisplayObjectContainer container_mc, int customCost, DeckMaster customDeckMaster, DeckValidator deckValidator )
            : base( container_mc )
        {
            Title = "編組協助";
            ActiveCost = customCost;
            ActiveDeckMaster = customDeckMaster;
            mDeckValidator = deckValidator;
            // Rows follow TITLE_LIST order, while the icon and present methods look up
            // DeckAssistFactory.ASSIST_TYPE_LIST by the same row index, so the two lists must line
            // up.
            SelectMenuInfoList = CreateSelectMenuList();
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }
        #endregion

        #region Property
        /// <summary>
        /// A value of 0 or less means no cost limit is chosen, and GetRightIconsCountAtIndex then
        /// shows no cost icon.
        /// </summary>
        public int ActiveCost { get; private set; }
        public DeckMaster ActiveDeckMaster { get; private set; }
        #endregion

        #region Public Method
        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );
        }

		public override void Destroy()
		{
            // Removes any open child menu first, so it is not left on the container after this
            // controller is gone.
            DestroyDeckAssistMenuViewController();
            base.Destroy();
		}
        #endregion

        #region Private Method
        protected override void OnSelectReset()
        {
            // 0 and UNKNOWN are the values GetRightIconsCountAtIndex treats as unset, so both rows
            // show no right icon once they are redrawn.
            ActiveCost = 0;
            ActiveDeckMaster = DeckMaster.UNKNOWN;
            base.OnSelectReset();
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            PresentDeckAssistMenuViewController( cell.Index );
            base.OnSelectMenuCell( cell );
        }

        /// <summary>
        /// Returns 1 when the row's assist type has a chosen value and 0 otherwise. For example,
        /// ActiveCost 5 on the MAX_COST row gives 1, while ActiveCost 0 gives 0. Other assist types
        /// always get 0.
        /// </summary>
        protected override int GetRightIconsCountAtIndex(int index)
        {
            var assistType = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch( assistType )
            {
                case DeckAssistType.MAX_COST:
                    return ( ActiveCost <= 0 ) ? 0 : 1;
					
                case DeckAssistType.DECK_MASTER:
                    return ( ActiveDeckMaster == DeckMaster.UNKNOWN ) ? 0 : 1;
					
				default:
					return 0;
            }
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            var assistType = DeckAssistFactory.ASSIST_TYPE_LIST[index];
			switch( assistType )
			{
                case DeckAssistType.MAX_COST:
                    return SelectMenuIconFactory.MaxCost();
					
				case DeckAssistType.DECK_MASTER:
                    return SelectMenuIconFactory.DeckMaster();
					
				default:
					return null;
			}
		}

        /// <summary>
        /// Builds at most one icon and uses the count from GetRightIconsCountAtIndex as the gate,
        /// so an unset value yields an empty list rather than an icon for 0 or UNKNOWN.
        /// </summary>
        protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
        {
            var iconCount = GetRightIconsCountAtIndex( index );
            var icons = new List<DisplayObject>();
            var assistType = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch( assistType )
            {
                case DeckAssistType.MAX_COST:
                    if( iconCount > 0 ) icons.Add( SelectMenuIconFactory.CostBy( ActiveCost ) );
                    break;
					
				case DeckAssistType.DECK_MASTER:
                    if( iconCount > 0 ) icons.Add( IconFactory.CreateDeckMaster( ActiveDeckMaster, 56 ) );
					break;
					
				default:
					break;
			}
            return icons;
		}

        private void PresentDeckAssistMenuViewController( int index )
        {
            // Hides this menu before the child appears in the same container; Back makes it
            // visible again.
            mView_mc.visible = false;
            var assistType = DeckAssistFactory.ASSIST_TYPE_LIST[index];
            switch( assistType )
            {
                case DeckAssistType.MAX_COST:
                    PresentCost();
                    break;

				case DeckAssistType.DECK_MASTER:
                    PresentDeckMaster();
					break;
					
                default:
                    break;
            }
        }

        private void PresentCost()
        {
            // The child starts from the current ActiveCost and takes its options from
            // DeckAssistFactory.COST_LIST.
            var viewController = new DeckAssistCostMenuViewController( mContainer_mc, DeckAssistFactory.COST_LIST, ActiveCost );
            mDeckAssistMenuViewController = viewController;
            viewController.CanSkipLoadAssets = true;
            viewController.Appear( true, Content.UNKNOWN, null );
            // On completion the child's chosen cost replaces ActiveCost before Back reloads the
            // rows, so the reload shows the new value.
            viewController.CompleteCallback = () => 
            {
                ActiveCost = viewController.ActiveCost;
                Back();
            };
        }

        private void PresentDeckMaster()
        {
			// The child receives every card from the validator, or null when no validator was
			// given.
			var cardList = ( mDeckValidator == null ) ? null : mDeckValidator.GetAllCardList();
            var viewController = new DeckAssistDeckMasterMenuViewController( mContainer_mc, DeckAssistFactory.DECK_MASTER_LIST, ActiveDeckMaster, cardList );
            mDeckAssistMenuViewController = viewController;
            viewController.CanSkipLoadAssets = true;
            viewController.Appear( true, Content.UNKNOWN, null );
            // The chosen deck master is stored before Back runs, so the reloaded DECK_MASTER row
            // shows its icon.
            viewController.CompleteCallback = () =>
            {
                ActiveDeckMaster = viewController.ActiveDeckMaster;
                Back();
            };
        }

        /// <summary>
        /// Order matters here. The child is destroyed before this view is shown again, and the
        /// cells reload last so their right icons read the values the callback just stored.
        /// </summary>
        private void Back()
        {
            DestroyDeckAssistMenuViewController();
            mView_mc.visible = true;
            ReloadVisibleCells();
        }

        private void DestroyDeckAssistMenuViewController()
        {
            // The null check lets this run when no child is open, for example from Destroy after
            // Back has already cleared it.
            if( mDeckAssistMenuViewController != null )
            {
                mDeckAssistMenuViewController.Disappear( true );
                mDeckAssistMenuViewController.Destroy();
                mDeckAssistMenuViewController = null;
            }
        }

        private List<ISelectMenuInfo> CreateSelectMenuList()
        {
            // Each title becomes a plain row that cannot be checked and starts unchecked.
            var list = DeckAssistFactory.TITLE_LIST.Select( title =>
				{
					var info = new SelectMenuInfo( title, CheckableType.UNKNOWN, false );
					return info;
				}).Cast<ISelectMenuInfo>().ToList();
			return list;
        }
        #endregion
    }
}
