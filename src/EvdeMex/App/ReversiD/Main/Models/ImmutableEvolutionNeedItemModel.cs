/*
 * Holds one requirement of an evolution, parsed from a JSON node: how many are needed, how many
 * are held, and either a card or an evolution item, chosen by item_type. IsShort compares the two
 * counts, and Purchasable, IsReadyCompleted and ValidateMaterialCard branch on which of Card or
 * mEvoItem was set, so Parse has to run first; the constructor does that. SelectedCards starts
 * empty and is filled elsewhere through its protected setter.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableEvolutionNeedItemModel : AppModel
	{
		public int NeedCount { get; private set; }

		public int Count { get; protected set; }

		public List<ImmutableCardModel> SelectedCards { get; protected set; }

		public ImmutableCardModel Card { get; private set; }

		protected EvoItemModel mEvoItem;

		public IEvoItem EvoItem { get { return this.mEvoItem; } }

		public ImmutableEvolutionNeedItemModel(JSONNode node)
		{
			this.Parse(node);
		}

		public bool IsShort
		{
			get { return this.NeedCount > this.Count; }
		}

		/// <summary>
		/// Among the selected cards it picks the lowest Level, breaking ties by the lowest Rarity;
		/// with none selected it falls back to the required Card.
		/// </summary>
		public ImmutableCardModel GetDisplayCard()
		{
			if (0 < this.SelectedCards.Count)
			{
				return this.SelectedCards
						.OrderBy(card => card.Level)
						.ThenBy(card => card.Rarity).First();
			}

			return this.Card;
		}

		/// <summary>
		/// A card requirement is never purchasable; otherwise the evolution item must allow
		/// purchase at time now and the held count must still fall short.
		/// </summary>
		public bool Purchasable(double now)
		{
			if (this.Card != null)
			{
				return false;
			}
			return this.mEvoItem.Purchasable(now) && this.IsShort;
		}

		/// <summary>
		/// Ready once the count is not short; for an evolution item that is enough, while a card
		/// requirement also needs exactly NeedCount cards selected.
		/// </summary>
		public bool IsReadyCompleted()
		{
			if (this.IsShort) return false;
			if (this.mEvoItem != null) return true;
			return this.SelectedCards.Count == this.NeedCount;
		}

		/// <summary>
		/// Accepts the required card itself, or, when that card is neither a NORMAL nor a COMBAT
		/// evolution, any card whose Id appears as a CardId in its EvolutionCards.
		/// </summary>
		public bool ValidateMaterialCard(ImmutableCardModel materialCard)
		{
			if (this.Card == null) return false;

			// 素材となるカードが進化対象となっているカードであればtrue
			if (materialCard == null)
				return false;
			if (this.Card.Id == materialCard.Id)
				return true;

			// 進化先となるカードを持っていない場合はfalse
			if (this.Card.EvolutionCards == null)
			{
				return false;
			}

			// 対象カードが通常、戦闘進化はfalse
			switch (this.Card.EvolutionState)
			{
				case EvolutionType.COMBAT:
				case EvolutionType.NORMAL:
					return false;
			}

			return this.Card.EvolutionCards.Any(card => card.CardId == materialCard.Id);
		}

		private void Parse(JSONNode node)
		{
			this.NeedCount = ParseJSONValue<int>(node, "need_count", 0);
			this.Count = ParseJSONValue<int>(node, "count", 0);
			this.SelectedCards = new List<ImmutableCardModel>();

			// Only the values card and evoitem build a model; any other value, including the
			// default, leaves both Card and mEvoItem null.
			var type = ParseJSONValue<string>(node, "item_type", "null");
			if (type == "card")
			{
				this.Card = new ImmutableCardModel(node);
			}
			else if (type == "evoitem")
			{
				this.mEvoItem = new EvoItemModel(node);
			}
		}
	}
}
