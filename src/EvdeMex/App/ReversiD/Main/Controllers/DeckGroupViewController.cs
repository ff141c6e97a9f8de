/*
 * Runs a radio-button menu for choosing a deck group. DeckGroupFactory builds the rows from the
 * given validator, and mDeckTypeList maps each row index to its DeckType. Selecting a row stores
 * that type in ActiveDeckType before the base handles the selection. Each row's right-hand info
 * button opens an alert with that deck type's rule text. The footer offers only a complete action.
 */
#region using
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
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Alerts;
#endregion // using

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// Class DeckGroupViewController.
    /// </summary>
    public class DeckGroupViewController : RadioButtonMenuViewController
    {
        #region Field
		/// <summary>
		/// Built from the same validator as the row list, so entry i here must describe row i;
		/// every lookup by cell index relies on this.
		/// </summary>
		private List<DeckType> mDeckTypeList;
        #endregion

        #region Constructor
        public DeckGroupViewController(DisplayObjectContainer container_mc, DeckType activeDeckType, DeckValidator deckValidator )
            : base( container_mc )
        {
			Title = "編組群組";
			ActiveDeckType = activeDeckType;
			Validator = deckValidator;
			mDeckTypeList = DeckGroupFactory.CreateValidDeckTypeList( Validator );
            SelectMenuInfoList = DeckGroupFactory.CreateSelectMenuInfoList( ActiveDeckType, Validator );
            FooterType = SelectMenuFooterType.COMPLETE;
        }
        #endregion

        #region Property
        public DeckType ActiveDeckType { get; protected set; }
        public DeckValidator Validator { get; protected set; }
        #endregion

        #region Private Method
        protected override void OnSelectMenuCell( SelectMenuCell cell )
        {
		    // Set before the base call, so the new type is already in place when the base handler
		    // runs.
		    ActiveDeckType = mDeckTypeList[cell.Index];
            base.OnSelectMenuCell( cell );
        }

        protected override void OnSelectRightIconButton( SelectMenuCell sender )
        {
            var deckType = mDeckTypeList[sender.Index];
            // When the validator has no list model for this type, no alert is shown, but the base
            // handler still runs.
            var listModel = Validator.GetDeckListModel( deckType );
            if( listModel != null )
            {
                AlertsFactory.CreateDeckRule( mView_mc.stage, listModel.Info.Type, listModel.Info.RegulationText, null );
            }
            base.OnSelectRightIconButton( sender );
		}        

        protected override void OnSelectReset()
        {
            base.OnSelectReset();
        }

        protected override void OnSelectComplete()
        {
            base.OnSelectComplete();
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell(index, reuseCell);
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
			var deckType = mDeckTypeList[index];
			return SelectMenuIconFactory.DeckTypeAt( deckType );
        }

        protected override MovieClip CreateRightIconButtonAtIndex(int index)
        {
			// Every row gets the same info button; OnSelectRightIconButton picks which rule to
			// show from the row index.
			return SelectMenuIconFactory.Info();
        }
		#endregion
    }
}
