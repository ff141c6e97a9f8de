using SimpleJSON;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Models {
	/// <summary>
	/// Immutable dist rewards model holds the changed values and the obtained cards and evolution items.
	/// </summary>
	public class ImmutableDistRewardsModel : AppModel {

		public ImmutableDistRewardsModel(JSONNode node) {
			Parse(node);
		}
			
		/// <summary>
		/// 獲得したゴールドの変動
		/// </summary>
		/// <value>The gold.</value>
		public ImmutableBeforeAfterModel<long> Gold {
			get;
			private set;
		}

		/// <summary>
		/// Gets the reverse coin.
		/// </summary>
		/// <value>The reverse coin.</value>
		public ImmutableBeforeAfterModel<long> ReverseCoin {
			get;
			private set;
		}

		/// <summary>
		/// Gets the battle coin.
		/// </summary>
		/// <value>The battle coin.</value>
		public ImmutableBeforeAfterModel<long> BattleCoin {
			get;
			private set;
		}
			
		/// <summary>
		/// Gets the vc.
		/// </summary>
		/// <value>The vc.</value>
		public ImmutableBeforeAfterModel<int> VC {
			get;
			private set;
		}

		/// <summary>
		/// Gets the cup point.
		/// </summary>
		/// <value>The cup point.</value>
		public ImmutableBeforeAfterModel<long> CupPoint {
			get;
			private set;
		}

		/// <summary>
		/// カードの一覧
		/// </summary>
		/// <value>The cards.</value>
		public List<ImmutableCardModel> Cards {
			get;
			private set;
		}

		/// <summary>
		/// 進化素材の一覧
		/// </summary>
		/// <value>The evo items.</value>
		public List<IEvoItem> EvoItems {
			get;
			private set;
		}

		/// <summary>
		/// Gets the current normal card.
		/// </summary>
		/// <value>The current normal card.</value>
		public ImmutableBeforeAfterModel<int> CurrentNormalCard {
			get;
			private set;
		}

		/// <summary>
		/// Gets the current reinforce card.
		/// </summary>
		/// <value>The current reinforce card.</value>
		public ImmutableBeforeAfterModel<int> CurrentReinforceCard {
			get;
			private set;
		}

		/// <summary>
		/// Gets the othelloto ticket season.
		/// </summary>
		/// <value>The othelloto ticket season.</value>
		public string OthellotoTicketSeason {
			get;
			private set;
		}

		/// <summary>
		/// Gets the othelloto ticket.
		/// </summary>
		/// <value>The othelloto ticket.</value>
		public ImmutableBeforeAfterModel<int> OthellotoTicket {
			get;
			private set;
		}


		/// <summary>
		/// Gets the event coin.
		/// </summary>
		/// <value>The event coin.</value>
		public ImmutableBeforeAfterModel<long> EventCoin {
			get;
			private set;
		}

		/// <summary>
		/// Gets the event coin ID.
		/// </summary>
		/// <value>The event coin ID.</value>
		public string EventCoinId {
			get;
			private set;
		}
			
		/// <summary>
		/// Gets a value indicating whether this <see cref="ImmutableDistRewardsModel"/> is empty.
		/// </summary>
		/// <value><c>true</c> if is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty {
			get {
                // Cards and EvoItems are always non-null after Parse, so they can be counted
                // safely here. Every other field counts as empty only when it was never set.
                bool empty = Gold == null && ReverseCoin == null && BattleCoin == null && CurrentNormalCard == null &&
                    CurrentReinforceCard == null && VC == null && CupPoint == null && OthellotoTicket == null && Cards.Count == 0 &&
                    EvoItems.Count == 0 && EventCoin == null && string.IsNullOrEmpty(EventCoinId);
                return empty;
            }
		}

		#region Privates

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			Cards = new List<ImmutableCardModel>();
			EvoItems = new List<IEvoItem>();
            // The two lists are created before this check so that IsEmpty and callers never see
            // null lists, even for a null node.
            if (node == null) {
                return;
            }

			if (ValidateJSONValue(node, "card")) {
				var array = node["card"].AsArray;
				for (int i = 0; i < array.Count; i++) {
					Cards.Add(new ImmutableCardModel(array[i]));
				}
			}

			if (ValidateJSONValue(node, "evoitem")) {
				var array = node["evoitem"].AsArray;
				for (int i = 0; i < array.Count; i++) {
					// Each evolution item is built with 0 as its second argument.
					EvoItems.Add(new EvoItemModel(array[i], 0));
				}
			}

            EventCoinId = ParseJSONValue<string>(node, "event_coin_id", null);

			// Each currency is created only when its "_before" key exists. Its "_after" value can
			// still be missing and then defaults to 0. A null field means the reward did not touch
			// that value.
			if (ValidateJSONValue(node, "gold_before")) {
				Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0);
			}
				
			if (ValidateJSONValue(node, "reverse_coin_before")) {
				ReverseCoin = new ImmutableBeforeAfterModel<long>(node, "reverse_coin", 0);
			}

			if (ValidateJSONValue(node, "event_coin_before")) {
				EventCoin = new ImmutableBeforeAfterModel<long>(node, "event_coin", 0);
			}

			if (ValidateJSONValue(node, "vc_before")) {
				VC = new ImmutableBeforeAfterModel<int>(node, "vc", 0);
			}

			if (ValidateJSONValue(node, "cup_point_before")) {
				CupPoint = new ImmutableBeforeAfterModel<long>(node, "cup_point", 0);
			}

			if (ValidateJSONValue(node, "battle_coin_before")) {
				BattleCoin = new ImmutableBeforeAfterModel<long>(node, "battle_coin", 0);
			}

			if (ValidateJSONValue(node, "curr_normal_card_before")) {
				CurrentNormalCard = new ImmutableBeforeAfterModel<int>(node, "curr_normal_card", 0);
			}

			if (ValidateJSONValue(node, "curr_reinforce_card_before")) {
				CurrentReinforceCard = new ImmutableBeforeAfterModel<int>(node, "curr_reinforce_card", 0);
			}

			if (ValidateJSONValue(node, "othelloto_ticket_before")) {
				OthellotoTicket = new ImmutableBeforeAfterModel<int>(node, "othelloto_ticket", 0);
			}

			// This reads "othelloto_season", not a "_before/_after" pair, and is never null.
			OthellotoTicketSeason = ParseJSONValue<string>(node, "othelloto_season", string.Empty);

		}
		#endregion
	}
}
