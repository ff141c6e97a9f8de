/*
 * Board piece that keeps only the base long-press and touch-end gestures. A long press passes the
 * base secrecy check and then shows the character detail. Outside how-to-battle mode, it first
 * clears the backstage selection and highlights the puttable cells.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Common.Models;
using TouchScript.Gestures;
using UnityEngine;
using EvdeMex.App.ReversiD.Battles.Views;

namespace EvdeMex.App.ReversiD.Battles.Presentations.Pieces
{
    public class PieceOnBoardInteraction : PieceInteraction
    {
        protected override void ShowCharacterDetailPanel(ITouchMessage message)
        {
            if (!this.CheckShowCharacterCondition(message))
            {
                return;
            }

            if (!ApplicationSettings.IsGameModeHowToBattle)
            {
                BackstagePresentation.PlayerBS.UnSelectGameFigure();
                ComboablePresentation.HighlightPuttableCells();
            }

            this.ShowCharaDetail(message.GameMaster.SummonsRegistory);
        }
    }
}
