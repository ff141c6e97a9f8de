/*
 * Holds one side's battle deck: its card lists, the leader, a backstage that takes drawn cards,
 * and a hit-point model that the HP members forward to. AllCards is the full set of cards,
 * RestCards is the draw pile taken from its front, and Cards is the base list that the indexer and
 * TotalATK read. A Shuffle rebuilds AllCards and refills RestCards from it, so it has to run
 * before cards are drawn into the backstage. Replace and ToJSON_simple exchange the rest pile and
 * backstage as card uids together with the total HP.
 */
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public class BattleDeck : IDeck
	{
		/// <summary>
		/// Private but marked for serialization, so the HP state can be restored through the JSON
		/// constructor's hpModel argument.
		/// </summary>
		[JsonProperty]
		private IHPModel _hpModel;

		/// <summary>
		/// Used by Clone, which fills every property through an object initializer.
		/// </summary>
		public BattleDeck()
		{
		}

		/// <summary>
		/// Starting HP is the sum of the card HP values, e.g. 100, 120 and 80 give 300. RestCards
		/// and AllCards are separate copies, so removing cards from either list leaves Cards
		/// untouched.
		/// </summary>
		public BattleDeck(int id, string leaderUID, List<IBattleCard> cards)
		{
			Id = id;
			Cards = cards;
			// Id and Cards must already be set, because the enemy branch of SetLeaderByUID reads
			// Cards[0].
			SetLeaderByUID(leaderUID);
			CalcTotalATK();

			var i = 0;
			// The captured counter numbers the cards 0 to n-1 in list order.
			Cards.ForEach(card => card.AtlasIndex = i++);

			var total = 0;
			foreach (var card in Cards)
			{
				total += card.HP;
			}
			_hpModel = new EncryptedHPModel(total);

			RestCards = new List<IBattleCard>(cards);
			AllCards = new List<IBattleCard>(cards);
			BackStage = new BackStageModel();
		}

		/// <summary>
		/// Keeps the given lists and leader as they are, without renumbering atlas indexes or
		/// setting leader flags; only TotalATK is recomputed from Cards.
		/// </summary>
		[JsonConstructor]
		public BattleDeck(int id, Region region, List<IBattleCard> cards, IBattleCard leader, List<IBattleCard> restCards, List<IBattleCard> allCards, BackStageModel backStage, IHPModel hpModel)
		{
			Id = id;
			Region = region;
			Cards = cards;
			Leader = leader;
			CalcTotalATK();

			RestCards = restCards;
			AllCards = allCards;
			BackStage = backStage;
			_hpModel = hpModel;
		}

		/// <summary>
		/// When a deck has this id, SetLeaderByUID takes the first card as leader and ignores the
		/// uid.
		/// </summary>
		public static readonly int ENEMY_DECK_ID = 9999;

		public IBackStage BackStage { get; private set; }

		[JsonIgnore]
		public bool IsEmpty { get { return BackStage == null ? true : (!HasRestCard && BackStage.Entries.Count == 0); } }

		public void InitializeBackStage()
		{
			// With an entry size of 4 and only 2 rest cards, the loop stops once the backstage
			// holds 2 cards.
			var size = STMath.Min(AbstractBackStage.ENTRY_SIZE, RestCards.Count);
			while (BackStage.AllEntries.Count < size)
			{
				var card = DrawOne();
				RestCards.Remove(card);
				BackStage.Add(card);
			}
		}

		[JsonIgnore]
		public int CurrentHP { get { return _hpModel.CurrentHP; } set { _hpModel.CurrentHP = value; } }
		public int OriginalTotalHP { get { return _hpModel.OriginalTotalHP; } set { _hpModel.OriginalTotalHP = value; } }
		[JsonIgnore]
		public int TotalHP { get { return _hpModel.TotalHP; } set { _hpModel.TotalHP = value; } }

		[JsonIgnore]
		public bool IsExpandedTotalHP { get { return _hpModel.IsExpandedTotalHP; } }

		[JsonIgnore]
		public float Per { get { return _hpModel.Per; } }

		[JsonIgnore]
		public float HPPercent { get { return _hpModel.HPPercent; } }

		/// <summary>
		/// 総HPを拡張する
		/// </summary>
		public void ExpandTotalHP(int affectedHp)
		{
			_hpModel.ExpandTotalHP(affectedHp);
		}

		/// <summary>
		/// 総HPを元のHPにリセットする
		/// </summary>
		public void ResetExpandedHP()
		{
			_hpModel.ResetExpandedHP();
		}

		/// <summary>
		/// 現在HPを回復する
		/// </summary>
		/// <returns>回復したHPの値</returns>
		public int RecoverHP()
		{
			return _hpModel.RecoverHP();
		}

		public void SetOriginalTotalHP(int hp)
		{
			_hpModel.SetOriginalTotalHP(hp);
		}

		public List<IBattleCard> AllCards { get; protected set; }

		public List<IBattleCard> RestCards { get; private set; }

		[JsonIgnore]
		public bool HasRestCard { get { return RestCards != null && RestCards.Count > 0; } }

		/// <summary>
		/// Returns null when no card has the uid.
		/// </summary>
		public IBattleCard GetCardByUqId(string cardUqId)
		{
			return AllCards.FirstOrDefault(c => c.UqId == cardUqId);
		}

		public IBattleCard GetCardByIndex(int index)
		{
			// Returns null when AllCards is null or the index is past its end.
			return AllCards == null ? null : AllCards.Count <= index ? null : AllCards[index];
		}

		/// <summary>
		/// Pushes the region into both skill slots of every card and every backstage entry,
		/// skipping empty slots.
		/// </summary>
		public void SetRegion(Region region)
		{
			Region = region;
			AllCards.ForEach(card =>
			{
				if (card.Skill_Primary != null) card.Skill_Primary.Region = Region;
				if (card.Skill_Secondary != null) card.Skill_Secondary.Region = Region;
			});
			if (BackStage != null && BackStage.AllEntries != null)
			{
				BackStage.AllEntries.ForEach(card =>
				{
					if (card.Skill_Primary != null) card.Skill_Primary.Region = Region;
					if (card.Skill_Secondary != null) card.Skill_Secondary.Region = Region;
				});
			}
		}

		public void Replace(JSONNode data)
		{
			// The incoming hp must match TotalHP, the value ToJSON_simple writes out.
			if (TotalHP != data["hp"].AsInt)
			{
				throw new Exception(string.Format("total HP should be {0}, but {1}", TotalHP, data["hp"].AsInt));
			}

			var restCardUids = ((JSONArray)data["rest"].AsArray).Childs.Select(node => node["uid"].Value);
			// The pile order follows the uid order in the data; uids are resolved through
			// AllCards.
			RestCards = restCardUids.Select(uid => GetCardByUqId(uid)).ToList();

			var backStageUids = ((JSONArray)data["backstage"].AsArray).Childs.Select(node => node["uid"].Value);
			// The backstage is emptied first, so its new contents are exactly the listed uids.
			BackStage.RemoveAll();
			backStageUids.ToList().ForEach(uid => { BackStage.Add(GetCardByUqId(uid)); });
		}

		public IBattleCard RemoveThenDrawOne()
		{
			// Stays null when the rest pile is empty, and then the backstage is left unchanged.
			var card = default(IBattleCard);
			if (RestCards.Count > 0)
			{
				card = DrawOne();
				RestCards.Remove(card);
				BackStage.Add(card);
			}
			return card;
		}

		/// <summary>
		/// リストの先頭からカードを1枚引く
		/// </summary>
		private IBattleCard DrawOne()
		{
			return RestCards[0];
		}

		public IDeck Shuffle(IBattleCard helper, IRandomSeedGen rgen)
		{
			if (helper != null)
			{
				// A clone of the helper is added only to AllCards, not to Cards, so TotalATK and
				// the indexer leave it out. Its HP raises current, original and total HP alike.
				helper = helper.Clone();
				helper.AtlasIndex = CommonDefinition.DECK_CAPACITY;
				AllCards.Add(helper);
				CurrentHP += helper.HP;
				OriginalTotalHP += helper.HP;
				TotalHP += helper.HP;
			}

			return Shuffle(rgen);
		}


		//NOTICE:指定乱数で生成された固定の乱数序列でシャッフルを行う.
		public IDeck Shuffle(IRandomSeedGen rgen)
		{
			// Each card is keyed by a GUID from the generator, so the same generator sequence
			// yields the same order.
			AllCards = AllCards
				.OrderBy(i => rgen.NewGuid())
				.ToList();

			// After shuffling, the leader is moved to index 0 so DrawOne picks it first. If no
			// card is a leader, the shuffled order is kept as is.
			var leader = AllCards.FirstOrDefault(c => c.IsLeader);
			if (leader != null)
			{
				AllCards.Remove(leader);
				AllCards.Insert(0, leader);
			}

			RestCards = new List<IBattleCard>(AllCards);

			return this;
		}

		//NOTICE:指定の乱数で正規化された後衛神の順番でシャッフルを行う.
		public IDeck Shuffle(List<int> order)
		{
			// Order values index Cards. For example, Cards A,B,C,D with order [2,0] gives C,A, and
			// then B,D are added in Cards order. AllCards is rebuilt from Cards, so a helper added
			// earlier is no longer in it.
			AllCards = order
				.Select(i => this[i])
				.ToList();

			// append
			var rests = Cards.Except(AllCards);
			AllCards.AddRange(rests.ToList());
			RestCards = new List<IBattleCard>(AllCards);
			return this;
		}


		/// <summary>
		/// Indexes are resolved through AllCards. Any rest card whose uid matches one of them is
		/// dropped from RestCards, while AllCards keeps it.
		/// </summary>
		public IDeck RemovePresetCards(int[] presetCharcterIndexes)
		{
			var presetCharacters = new List<IBattleCard>();
			for (var i = 0; i < presetCharcterIndexes.Length; i++)
			{
				var card = GetCardByIndex(presetCharcterIndexes[i]);
				presetCharacters.Add(card);
			}

			RestCards = RestCards.FindAll(x => { return !presetCharacters.Any(c => c.UqId == x.UqId); });

			return this;
		}

		public void ResetAllSkills()
		{
			if (AllCards == null)
			{
				return;
			}

			// Both skill slots of every card are reset, and empty slots are skipped.
			AllCards.SelectMany(card => new List<ISkillDef>() { card.Skill_Primary, card.Skill_Secondary })
						.Where(skill => skill != null)
						.ToList()
						.ForEach(skill => skill.Reset());
		}


		public IDeck Clone()
		{
			// The new lists hold the same card objects; the HP model and the backstage are copied
			// through their own Clone.
			var n = new BattleDeck()
			{
				Id = Id,
				TotalATK = TotalATK,
				AllCards = new List<IBattleCard>(AllCards),
				Cards = new List<IBattleCard>(Cards),
				RestCards = new List<IBattleCard>(RestCards),
				_hpModel = _hpModel.Clone(),
				Region = Region,
				BackStage = BackStage.Clone(),
				Leader = Leader
			};
			return n;
		}

		public void FixReference(IEnumerable<IBattleCard> allCards)
		{
			if (BackStage != null)
			{
				// Only the backstage references are relinked to the given cards.
				BackStage.FixReference(allCards);
			}
		}

		public static BattleDeck InitializeWithJSON(JSONArray cardsNode)
		{
			var cards = new List<IBattleCard>(CommonDefinition.DECK_CAPACITY);

			foreach (JSONNode cardNode in cardsNode)
			{
				// Each card gets a fresh random uid before parsing, so every call yields new uids
				// and the first card becomes leader.
				cardNode["card_uqid"] = Guid.NewGuid().ToString();
				cards.Add(BattleCard.InitializeWithJSON(cardNode));

			}

			return new BattleDeck(ENEMY_DECK_ID, cards[0].UqId, cards);
		}

		private void CalcTotalATK()
		{
			TotalATK = 0;
			// Sums ATK over Cards only.
			foreach (var card in Cards)
			{
				TotalATK += card.ATK;
			}
		}

		public int Id { get; private set; }
		public int TotalATK { get; private set; }

		public Region Region { get; protected set; }
		public List<IBattleCard> Cards { get; set; }
		public IBattleCard Leader { get; private set; }
		[JsonIgnore]
		public bool HasLeader { get { return Leader != null; } }
		[JsonIgnore]
		public Tribe Tribe { get { return HasLeader ? Leader.Tribe : Tribe.UNKNOWN; } }

		/// <summary>
		/// Reads Cards, not the shuffled AllCards.
		/// </summary>
		public IBattleCard this[int index] { get { return Cards[index]; } }

		private void SetLeaderByUID(string uid)
		{
			// An empty uid leaves the leader unchanged.
			if (uid.Length == 0) return;

			if (Leader != null) Leader.IsLeader = false;

			if (Id == ENEMY_DECK_ID)
			{
				Leader = Cards[0];
			}
			else
			{
				var list = Cards.Where(card => card.UqId == uid).ToList();
				// If the uid does not match exactly one card, it returns with the earlier leader's
				// flag already cleared and Leader unchanged.
				if (list.Count != 1) return;

				Leader = list[0];
			}
			Leader.IsLeader = true;
		}

		public override string ToString()
		{
			var str = string.Format("deckID:{0} {1}/{2} tribe:{3}\n", Id, CurrentHP, TotalHP, Tribe);
			str += BackStage.ToString();
			str += "\n----------------------- deck";
			var i = 0;
			// The rest pile is listed with numbers starting at 1.
			foreach (var card in RestCards)
			{
				str += "\n\t" + ++i + "\t\t" + card;
			}
			return str;
		}

		public JSONClass ToJSON_simple()
		{
			var json = new JSONClass();

			// The exported hp is TotalHP, the value Replace checks the incoming hp against.
			json["hp"].AsInt = TotalHP;

			JSONArray rest = new JSONArray();
			json["rest"] = rest;
			json["backstage"] = BackStage.ToJSON_simple();

			RestCards.ForEach(card => rest.Add(null, card.ToJSON_simple()));

			return json;
		}

		public override int GetHashCode()
		{
			var hash = 17;

			// Uses only Id. For example, Id 5 gives 17 * (23 + 5) = 476, so decks that compare
			// equal, having the same Id, share a hash.
			hash *= (23 + Id.GetHashCode());

			return hash;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var compDeck = obj as BattleDeck;
			if (compDeck == null)
			{
				return false;
			}

			// A null backstage on the other deck matches only a null backstage here.
			var isBackStageEqual = compDeck.BackStage == null ? compDeck.BackStage == BackStage : compDeck.BackStage.Equals(BackStage);
			var isCureHPEqual = compDeck.CurrentHP == CurrentHP;
			var isOrgHPEqual = compDeck._hpModel.OriginalTotalHP == _hpModel.OriginalTotalHP;
			var isTotalHPEqual = compDeck.TotalHP == TotalHP;
			// The card lists must match element by element in the same order.
			var isAllCardsEqual = compDeck.AllCards.SequenceEqual(AllCards);
			var isRestCardsEqual = compDeck.RestCards.SequenceEqual(RestCards);

			return (compDeck.Id == Id &&
					compDeck.TotalHP == TotalHP &&
					compDeck.TotalATK == TotalATK &&
					compDeck.Region == Region &&
					compDeck.Tribe == Tribe &&
					compDeck.Cards.SequenceEqual(Cards) &&
					(compDeck.HasLeader ? compDeck.Leader.Equals(Leader) : compDeck.HasLeader == HasLeader) &&
					isBackStageEqual &&
					isCureHPEqual &&
					isOrgHPEqual &&
					isTotalHPEqual &&
					isAllCardsEqual &&
					isRestCardsEqual);
		}
	}
}
