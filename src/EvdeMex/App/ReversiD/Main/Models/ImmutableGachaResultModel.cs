/*
 * Builds the result of one gacha draw from the response node: the gacha it came from and the cards
 * drawn. First-time cards and bag ids are pulled out, and the best rarity among the cards is
 * recorded. It also holds the optional Lilia reward, mixing items, bingo and messages. The
 * constructor copies the gacha's type before Parse runs, so the gacha must be non-null.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableGachaResultModel : AppModel
	{
		public ImmutableGachaResultModel(ImmutableGachaModel gacha, JSONNode node)
		{
			Gacha = gacha;
			Type = Gacha.Type;
			Parse(node);
		}

		public GachaType Type {
			get;
			protected set;
		}

		public ImmutableGachaModel Gacha {
			get;
			protected set;
		}

		public ImmutableDistRewardsModel DistRewards {
			get;
			private set;
		}

		public List<ImmutableCardModel> Cards {
			get;
			private set;
		}

		public int Addition {
			get;
			private set;
		}

		public List<ImmutableCardModel> FirstGetCards {
			get;
			private set;
		}

		public RarityType BestRartiyType { get; private set; }

		public ImmutableLiliaRewardModel LiliaReward { get; private set; }

		public ImmutableGachaMixingItemModel MixingItems { get; private set; }

		public ImmutableGachaBingoModel Bingo { get; private set; }

		public ResultMessageListModel ResultMessageList { get; private set; }

		public List<string> BagIds { get; private set; }

		private void Parse(JSONNode node)
		{
			DistRewards = new ImmutableDistRewardsModel(node);
			Cards = new List<ImmutableCardModel>();
			FirstGetCards = new List<ImmutableCardModel>();
			BagIds = new List<string>();
			var array = node["card"].AsArray;
			BestRartiyType = RarityType.UNKNOWN;

			foreach (JSONNode card in array) {
				// Cards with no output_type are kept; only a present value other than "gacha"
				// skips the card.
				if (null != card["output_type"] && card["output_type"].Value != "gacha") {
					continue;
				}
				var model = new MutableCardModel(card);
				// Every card is stored as a MutableCardModel with its flag reset to UNKNOWN.
				model.Flag = CardFlag.UNKNOWN;
				Cards.Add(model);

				if (model.IsFirstGet) {
					FirstGetCards.Add(model);
				}

				// Compares enum values starting from UNKNOWN, so with no cards the best rarity
				// stays UNKNOWN.
				if (model.RarityType > BestRartiyType) {
					BestRartiyType = model.RarityType;
				}

				// Only cards carrying a bag_id add an entry, so BagIds can be shorter than Cards
				// and its positions need not match.
				if (ValidateJSONValue(card, "bag_id")) {
					BagIds.Add(card["bag_id"].Value);
				}
			}

			Addition = ParseJSONValue<int>(node, "addition", 0);
			LiliaReward = ImmutableLiliaRewardModel.CreateIfExists("lilia_1", node["campaign"]);

			// MixingItems stays null when mixing_item is absent; Bingo below is null in the same
			// way.
			if (ValidateJSONValue(node, "mixing_item")) {
				MixingItems = new ImmutableGachaMixingItemModel(node["mixing_item"]);
			}

			Bingo = ImmutableGachaBingoModel.CreateIfExists(node["bingo"]);

			ResultMessageList = new ResultMessageListModel(node);
		}
	}
}
