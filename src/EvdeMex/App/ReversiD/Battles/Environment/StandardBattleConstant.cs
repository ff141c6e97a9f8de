/*
 * Supplies battle constants: a card-symbol table keyed by card type, built from injected static
 * data, restored from JSON, or built from mock data by the parameterless constructor, plus a deck
 * capacity read from the current battle environment.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using Zenject;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
	public class StandardBattleConstant : IBattleConstant
	{
		[JsonProperty] private Dictionary<string, CardSymbol> _cardSymbols;

		[Inject]
		public StandardBattleConstant(IStaticData staticData)
		{
			var cardTypeString = staticData.CardTypeString;
			// When the static data has no card type table, _cardSymbols stays null and CardSymbols
			// returns null.
			if (cardTypeString != null)
			{
				_cardSymbols = cardTypeString.Keys.ToDictionary(key => key, key => new CardSymbol
				{
					Id = key,
					SerialNumber = cardTypeString[key]["id"].AsInt,
					Text = cardTypeString[key]["text"].Value
				});
			}
		}

		[JsonConstructor]
		public StandardBattleConstant(Dictionary<string, CardSymbol> cardSymbols)
		{
			_cardSymbols = cardSymbols;
		}

		public StandardBattleConstant() : this(new MockStaticData())
		{
		}

		public Dictionary<string, CardSymbol> CardSymbols => _cardSymbols;

		public int DECK_CAPACITY(bool isPlayerRegion)
		{
			var battleEnv = BattleEnvironment.Instance;
			// Only a player region in a PvE battle that is not a tower event gets 17; an enemy
			// region or a PvP battle gets 16.
			return (isPlayerRegion && battleEnv.IsPvE && (!battleEnv.IsTowerEvent)) ? 17 : 16;
		}
	}
}
