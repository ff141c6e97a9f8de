/*
 * Holds one deck per wave for each side, keyed from 1, behind a shared static Instance. Decks
 * enter through the Register methods, which clone the source, optionally shuffle it with the given
 * seed generator and prepare the back stage. GetDeck then hands out a further clone, so battle
 * code works on copies, while Replace writes a deck back into an existing wave slot.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public class DeckRegistry
	{
		/// <summary>
		/// Set to an empty registry by the static constructor and replaced whenever the JSON
		/// constructor runs; the parameterless constructor leaves it unchanged.
		/// </summary>
		public static DeckRegistry Instance { get; private set; }

		/// <summary>
		/// Used when deserializing; it makes the restored registry the shared Instance.
		/// </summary>
		[JsonConstructor]
		public DeckRegistry (Dictionary<int, IDeck> playersDecks, Dictionary<int, IDeck> enemysDecks)
		{
			PlayersDecks = playersDecks;
			EnemysDecks = enemysDecks;

            Instance = this;
		}

		public DeckRegistry ()
		{
			PlayersDecks = new Dictionary<int, IDeck> ();
			EnemysDecks = new Dictionary<int, IDeck> ();
		}

		static DeckRegistry ()
		{
			Instance = new DeckRegistry ();
		}

		public Dictionary<int, IDeck> PlayersDecks{ get; private set; }

		public Dictionary<int, IDeck> EnemysDecks{ get; private set; }

		/// <summary>
		/// Resets the primary and secondary skills of every card across both sides' decks, skipping
		/// any skill slot that is null.
		/// </summary>
		public void ResetSkills ()
		{
			PlayersDecks.Values.Concat (EnemysDecks.Values).ToList ().ForEach (deck => {
				deck.AllCards.ForEach (card => {
					if (card.Skill_Primary != null) {
						card.Skill_Primary.Reset ();
					}
					if (card.Skill_Secondary != null) {
						card.Skill_Secondary.Reset ();
					}
				});
			});
		}      

		/// <summary>
		/// Replaces all player decks with waves 1 to totalWavesWithExtraBattle, each a separate
		/// copy of the same source deck; e.g. 3 gives keys 1, 2, 3. Copies are built in key order
		/// from one rgen, so each wave takes the next shuffle draws. A count of 0 leaves no player
		/// decks.
		/// </summary>
		public void RegisterPlayersDecks (int totalWavesWithExtraBattle, IDeck deck, bool withShuffle, IRandomSeedGen rgen,
                                          IBattleCard helper = null)
		{
            PlayersDecks = Enumerable.Range (1, totalWavesWithExtraBattle).ToDictionary (
                        i => i,
						i => {
							var copiedDeck = CopyAndShuffle (deck, withShuffle, rgen, helper);
							return copiedDeck;
						});
		}

		/// <summary>
		/// Numbers the JSON children 1, 2, 3 in their order and builds each deck from that child's
		/// card array; these copies are never shuffled.
		/// </summary>
		public void RegisterEnemyDecks (SimpleJSON.JSONNode json, IRandomSeedGen rgen)
		{
			var i = 1;
			EnemysDecks = json.Childs.ToDictionary (
				node => i++, 
				node => CopyAndShuffle (BattleDeck.InitializeWithJSON (node ["card"].AsArray), false, rgen));
		}

		/// <summary>
		/// Writes slot 1 only; decks already held for other waves stay.
		/// </summary>
		public void RegisterEnemyDecks (IDeck deck, bool withShuffle, IRandomSeedGen rgen)
		{
			EnemysDecks [1] = CopyAndShuffle (deck, withShuffle, rgen);
		}

		public bool HasEnemyDecks {
			get {
				return EnemysDecks != null && EnemysDecks.Count > 0;
			}
		}

		/// <summary>
		/// Shuffles the clone rather than the source deck, and a non-null helper selects the
		/// helper-aware Shuffle overload. The back stage is initialized after shuffling, so it sees
		/// the final order.
		/// </summary>
		IDeck CopyAndShuffle (IDeck deck, bool withShuffle, IRandomSeedGen rgen,
                              IBattleCard helper = null)
		{
            var copiedDeck = deck.Clone ();

			if (withShuffle) {
				if (helper == null) {
					copiedDeck.Shuffle (rgen);
				} else {
					copiedDeck.Shuffle (helper, rgen);
				}
			}
			copiedDeck.InitializeBackStage ();
			return copiedDeck;
		}

		/// <summary>
		/// Gets the deck.
		/// </summary>
		/// <returns>The deck.</returns>
		/// <param name="ptype">PlayerType.</param>
		/// <param name="waveId">Wave identifier.</param>
		public IDeck GetDeck (PlayerType ptype, int waveId)
		{
			// Only PLAYER and OPPONENT map to a dictionary; any other type throws, as does a wave
			// with no deck. The result is a clone whose card references are re-pointed by
			// FixReference, so callers work on a copy and must use Replace to store changes.
			var decksDic = ptype == PlayerType.PLAYER ? PlayersDecks : ptype == PlayerType.OPPONENT ? EnemysDecks : null;

			if (decksDic == null)
				throw new Exception ("invalid players type:" + ptype);

			if (!decksDic.ContainsKey (waveId)) {
				throw new Exception (string.Format ("{0} waveId <<{1}>> has no deck", ptype, waveId));
			}

			var deck = decksDic [waveId].Clone ();
			deck.FixReference (deck.AllCards);
			return deck;
		}

        /// <summary>
        /// Gathers cards from the player decks first, then the enemy decks, and drops repeats by Id
        /// through CardIdComparer, keeping the first card met for each Id.
        /// </summary>
        public List<IBattleCard> GetAllDeckCards()
        {
            var pcards = PlayersDecks.Values.SelectMany(deck => deck.AllCards);
            var ocards = EnemysDecks.Values.SelectMany(deck => deck.AllCards);
            return pcards.Concat(ocards).Distinct(new CardIdComparer()).ToList();
        }

		/// <summary>
		/// Uses the same lookup rules as GetDeck and stores the given deck as-is, without cloning;
		/// it cannot add a new wave.
		/// </summary>
		public void Replace (PlayerType ptype, int waveId, IDeck deck)
		{
			var decksDic = ptype == PlayerType.PLAYER ? PlayersDecks : ptype == PlayerType.OPPONENT ? EnemysDecks : null;

			if (decksDic == null)
				throw new Exception ("invalid players type:" + ptype);
			
			if (!decksDic.ContainsKey (waveId)) {
				throw new Exception (string.Format ("{0} waveId <<{1}>> has no deck", ptype, waveId));
			}

            decksDic [waveId] = deck;
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		public void Destroy () {
			// Empties both dictionaries but keeps them and Instance in place.
			PlayersDecks.Clear ();
			EnemysDecks.Clear ();
		}
	}

    /// <summary>
    /// Treats cards as equal by Id; two nulls are equal, a null and a card are not, and null hashes
    /// to 0.
    /// </summary>
    public class CardIdComparer : IEqualityComparer<IBattleCard>
    {

        public bool Equals(IBattleCard x, IBattleCard y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }
            return x.Id == y.Id;
        }

        public int GetHashCode(IBattleCard card)
        {
            return ReferenceEquals(card, null) ? 0 : card.Id.GetHashCode();
        }
    }
}
