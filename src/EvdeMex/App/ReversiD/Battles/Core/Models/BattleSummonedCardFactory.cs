/*
 * Builds a summoned card from JSON with BattleCard's JSON initializer and sets its atlas index to
 * the fixed value 99 before returning it.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleSummonedCardFactory : ISummonedCardFactory
    {
        public ICard Create(JSONNode summonJson)
        {
            var card = BattleCard.InitializeWithJSON(summonJson);
            card.AtlasIndex = 99;
            return card;
        }
    }
}
