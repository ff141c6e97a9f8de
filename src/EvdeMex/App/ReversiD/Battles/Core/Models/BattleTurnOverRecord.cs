/*
 * Records one flipped cell as its position plus the deck index of the card that was there. The
 * live constructor finds that card in the visitor's snapshot from before the piece was placed and
 * looks it up for the side not moving. Chara is null when no card is found, and is then left out
 * of the JSON.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleTurnOverRecord
    {
        [JsonProperty("ci")]
        public string Chara;
        [JsonProperty("x")]
        public int X;
        [JsonProperty("y")]
        public int Y;

        [JsonConstructor]
        public BattleTurnOverRecord(string ci, int x, int y)
        {
            Chara = ci;
            X = x;
            Y = y;
        }

        public BattleTurnOverRecord(ICell cell, ModelVisitor modelVisitor, BattleDeckRecord deck)
        {
            IBattleCard card = null;
            var filled = modelVisitor.FilledCell_BeforePutPiece.FirstOrDefault(c => c.Location.Equals(cell.Location));
            if (filled != null)
            {
                card = filled.Card;
            }
            if (card != null)
            {
                Chara = deck.GetCardIndex(card.UqId, !modelVisitor.IsPlayersTurn);
            }
            else
            {
                Chara = null;
            }
            // X is the column and Y is the row of the flipped cell.
            X = cell.Location.Col;
            Y = cell.Location.Row;
        }

        public bool ShouldSerializeChara()
        {
            return Chara != null;
        }
    }
}
