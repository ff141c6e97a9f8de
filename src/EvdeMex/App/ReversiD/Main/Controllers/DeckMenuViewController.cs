/*
 * Runs a deck action menu with up to four rows: edit name, save to stock, restore from stock and
 * clear. CreateList decides from the target deck's state which rows exist and whether each is
 * enabled. CreateTitleIconAt picks each row's icon from its DestinationContent. A target deck that
 * is itself a stock deck gets only the name row. The footer only closes the menu.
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
using LitJson;
using SakashoAPI;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// Class DeckMenuViewController.
    /// </summary>
    public class DeckMenuViewController : SelectMenuViewController
    {
        #region Constructor

        public DeckMenuViewController(DisplayObjectContainer container_mc, ICardDeck targetDeck, StockDeckStatusModel stockDeckStatus = null)
            : base( container_mc )
        {
            Title = "編組選單";
            SelectMenuInfoList = CreateList( targetDeck, stockDeckStatus );
            FooterType = SelectMenuFooterType.CLOSE;
        }
        #endregion

        #region Private Method

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            base.OnSelectMenuCell(cell);
        }

        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell(index, reuseCell);
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            var info = SelectMenuInfoList[index];
            // Rows are matched by DestinationContent rather than by index, because the number of
            // rows depends on the deck type.
            switch( info.DestinationContent )
            {
                case Content.DECK_CHANGE_NAME:
                    return SelectMenuIconFactory.DeckMenuEdit();
					
                case Content.DECK_SAVE:
                    return SelectMenuIconFactory.DeckMenuSave();
					
                case Content.DECK_RESTORE:
                    return SelectMenuIconFactory.DeckMenuRestore();
					
                case Content.DECK_CLEAR:
                    return SelectMenuIconFactory.DeckMenuClear();
					
				default:
					break;
            }
            return null;
        }

        private List<ISelectMenuInfo> CreateList( ICardDeck targetDeck, StockDeckStatusModel stockDeckStatus )
        {
            var list = new List<ISelectMenuInfo>();
            var info = new SelectMenuInfo( "編組名稱編輯", CheckableType.UNKNOWN, false );
            // Name editing is disabled while the deck is empty.
            info.ButtonEnabled = !targetDeck.IsEmpty();
            info.DestinationContent = Content.DECK_CHANGE_NAME;
            list.Add( info );

			if( targetDeck is IStockDeck )
			{
				// 一時保存の場合はスキップ
				return list;
			}

			// 保存
			info = new SelectMenuInfo( "保存到編組倉庫", CheckableType.UNKNOWN, false );
			// An unusable deck whose reasons are exactly [COST_OVER] still enables save.
			// [COST_OVER] together with any other reason, or no reasons at all, leaves save
			// disabled.
			info.ButtonEnabled = targetDeck.Usable();
			if( !info.ButtonEnabled )
			{
				// 不完全でもコスト超過のみなら許可する
				var reasons = targetDeck.GetIncompleteReasons();
				info.ButtonEnabled = (reasons.Count == 1) && reasons.Contains( IncompleteDeckReason.COST_OVER );
			}
			info.DestinationContent = Content.DECK_SAVE;
			list.Add( info );

			// 復元
			info = new SelectMenuInfo( "從編組倉庫讀取", CheckableType.UNKNOWN, false );
            info.DestinationContent = Content.DECK_RESTORE;
			// With no stock status passed in, restore stays enabled; otherwise it is enabled only
			// when the stock is not empty.
			info.ButtonEnabled = ( stockDeckStatus == null ) ? true : !stockDeckStatus.IsStockEmpty;
			list.Add( info );

			// クリア
			info = new SelectMenuInfo( "清除編組", CheckableType.UNKNOWN, false );
            // Whether clearing is allowed is left entirely to the deck's Removable check.
            info.ButtonEnabled = targetDeck.Removable();
            info.DestinationContent = Content.DECK_CLEAR;
            list.Add( info );
			
            return list;
        }
        #endregion
    }
}
