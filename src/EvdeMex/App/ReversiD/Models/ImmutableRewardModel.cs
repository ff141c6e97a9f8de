/*
 * Represents one reward, either parsed from a reward node or built by factory methods for gold,
 * VC, card, evolution item, reverse coin, cup point and battle coin. Parse takes the type from
 * reward_type and fills that type's own fields, then reads the common amount, required win count,
 * text and class-match type. DetailName builds a display label from the type and amount the first
 * time it is read, then reuses it.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class ImmutableRewardModel : AppModel
	{
		/// <summary>
		/// Used by the factory methods, which fill the private setters through object initializers.
		/// </summary>
		public ImmutableRewardModel()
		{

		}

		public ImmutableRewardModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableRewardModel(int index, JSONNode node)
		{
			// Index is set only by this constructor; elsewhere it stays 0.
			Index = index;
			Parse(node);
		}

		public static ImmutableRewardModel CreateGold(long gold)
		{
			// Each currency factory stores the value both in its typed field and in Amount,
			// because DetailName reads the typed field for these types.
			return new ImmutableRewardModel()
			{
				Type = RewardType.GOLD,
				Gold = gold,
				Amount = gold,
			};
		}

		public static ImmutableRewardModel CreateVC(long vc)
		{
			return new ImmutableRewardModel()
			{
				Type = RewardType.VC,
				VC = vc,
				Amount = vc,
			};
		}

		/// <summary>
		/// Card and evolution-item rewards keep the count in Amount only.
		/// </summary>
		public static ImmutableRewardModel CreateCard(ImmutableCardModel card, int amount)
		{
			return new ImmutableRewardModel()
			{
				Type = RewardType.CARD,
				Card = card,
				Amount = amount,
			};
		}

		public static ImmutableRewardModel CreateEvoItem(IEvoItem evoItem, int amount)
		{
			return new ImmutableRewardModel()
			{
				Type = RewardType.EVOITEM,
				EvoItem = evoItem,
				Amount = amount
			};
		}

		public static ImmutableRewardModel CreateReverseCoin(long reverseCoin)
		{
			return new ImmutableRewardModel()
			{
				Type = RewardType.REVERSE_COIN,
				ReverseCoin = reverseCoin,
				Amount = reverseCoin,
			};
		}

		public static ImmutableRewardModel CreateCupPoint(int amount)
		{
			return new ImmutableRewardModel
			{
				Type = RewardType.CUP_POINT,
				Amount = amount,
				CupPoint = amount,
			};
		}

		public static ImmutableRewardModel CreateBattleCoin(long battleCoin)
		{
			return new ImmutableRewardModel()
			{
				Type = RewardType.BATTLE_COIN,
				BattleCoin = battleCoin,
				Amount = battleCoin,
			};
		}

		public int Index { get; private set; }

		public int NeedWinCount { get; private set; }

		public string Text { get; private set; }

		public RewardType Type { get; private set; }

		public long VC { get; private set; }

		public long Gold { get; private set; }

		public long ReverseCoin { get; private set; }

		public long CupPoint { get; private set; }

		public long BattleCoin { get; private set; }

		public ImmutableCardModel Card { get; private set; }

		public IEvoItem EvoItem{ get; private set; }

		public long Amount { get; private set; }

		public string GachaID { get; private set; }

		public string GachaName { get; private set; }

		public GachaInfoType GachaInfo { get; private set; }

		public string Season { get; private set; }

		public string Name { get; private set; }

		public string Id { get; private set; }

		public string EventCoinId { get; private set; }

		public string CoinName { get; private set; }

		/// <summary>
		/// Cache for DetailName; null means the label has not been built yet.
		/// </summary>
		private string mDetailName;

		public string DetailName
		{
			get
			{
				// After the first read, the same string is returned even if it was built while a
				// field was still unset.
				if (mDetailName != null)
				{
					return mDetailName;
				}

				switch (Type)
				{
					case RewardType.CARD:
						// Card labels use the card's Name_JP followed by the amount.
						mDetailName = string.Format("{0}×{1}", Card.Name_JP, Amount);
						break;
					case RewardType.EVOITEM:
						mDetailName = string.Format("{0}×{1}", EvoItem.Name, Amount);
						break;
					case RewardType.VC:
						mDetailName = "星石×" + VC;
						break;
					case RewardType.REVERSE_COIN:
						mDetailName = "逆轉幣×" + ReverseCoin;
						break;
					case RewardType.BATTLE_COIN:
						mDetailName = "對戰幣×" + BattleCoin;
						break;
					case RewardType.CUP_POINT:
						// Cup point labels have no multiplier sign; for example, CupPoint 50 gives
						// "階級戰50pt".
						mDetailName = "階級戰" + CupPoint + "pt";
						break;
					case RewardType.GOLD:
						// The "#,0" format groups thousands, so 12345 gives "12,345金幣".
						mDetailName = string.Format("{0:#,0}金幣", Gold);
						break;
					case RewardType.GACHA_TICKET:
						// The gacha name is wrapped in brackets, and a suffix is added only for
						// CERTAINTY_A or CERTAINTY_S.
						mDetailName = "[" + GachaName;
						if (GachaInfo == GachaInfoType.CERTAINTY_A)
						{
							mDetailName += " A角色以上確定單發";
						}
						else if (GachaInfo == GachaInfoType.CERTAINTY_S)
						{
							mDetailName += " S角色以上確定單發";
						}
						mDetailName += "]";
						break;
					case RewardType.OTHELLOTO_TICKET:
						mDetailName = "奧塞羅機券×" + Amount;
						break;
					case RewardType.OTHER:
						mDetailName = Name + "×" + Amount;
						break;
					case RewardType.EVENT_COIN:
						// Falls back to a generic coin label when CoinName is null or empty.
						string coinName = string.IsNullOrEmpty(CoinName) ? "活動幣" : CoinName;
						mDetailName = coinName + "×" + Amount;
						break;
					default:
						// UNKNOWN, and any type without a case here, shows " - ".
						mDetailName = " - ";
						break;
				}

				return mDetailName;
			}
		}

		public ClassMatchRewardType ClassMatchRewardType { get; private set; }

		private void Parse(JSONNode node)
		{
			// A missing or unmatched type falls to the default branch, so only the common fields
			// below are read.
			Type = ParseEnum(node, "reward_type", RewardType.UNKNOWN);

			switch (Type)
			{
				case RewardType.VC:
					VC = ParseJSONValue(node, "amount", 0L);
					break;
				case RewardType.GOLD:
					Gold = ParseJSONValue(node, "amount", 0L);
					break;
				case RewardType.REVERSE_COIN:
					ReverseCoin = ParseJSONValue(node, "amount", 0L);
					break;
				case RewardType.CUP_POINT:
					CupPoint = ParseJSONValue(node, "amount", 0L);
					break;
				case RewardType.BATTLE_COIN:
					BattleCoin = ParseJSONValue(node, "amount", 0L);
					break;
				case RewardType.CARD:
					// The card and evolution-item models are built from the whole reward node.
					Card = new ImmutableCardModel(node);
					break;
				case RewardType.EVOITEM:
					EvoItem = new EvoItemModel(node, 0);
					break;
				case RewardType.GACHA_TICKET:
					GachaName = ParseJSONValue(node, "gacha_name", string.Empty);
					GachaID = ParseJSONValue(node, "gacha_id", string.Empty);
					GachaInfo = ParseEnum(node, "gacha_info", GachaInfoType.OTHER);
					break;
				case RewardType.OTHELLOTO_TICKET:
					Season = ParseJSONValue(node, "season", string.Empty);
					break;
				case RewardType.OTHER:
					Name = ParseJSONValue(node, "name", string.Empty);
					Id = ParseJSONValue(node, "id", string.Empty);
					// Cuts the id at its last colon; for example, "item:5" becomes "item", and an
					// id with no colon is kept as it is.
					var pos = Id.LastIndexOf(":");
					if (pos >= 0)
					{
						Id = Id.Substring(0, pos);
					}
					break;
				case RewardType.EVENT_COIN:
					EventCoinId = ParseJSONValue(node, "event_coin_id", string.Empty);
					CoinName = ParseJSONValue(node, "coin_name", string.Empty);
					break;
				default:
					break;
			}

			// Amount is read for every type and defaults to 1, while the typed fields default to
			// 0. For example, a VC node without an amount gives VC 0 and Amount 1.
			Amount = ParseJSONValue(node, "amount", 1L);
			NeedWinCount = ParseJSONValue(node, "need_win_cnt", 0);
			Text = ParseJSONValue(node, "text", string.Empty);

			// The value is upper-cased before the case-sensitive IsDefined check, so lower-case
			// input can match. Values that are missing or unknown leave ClassMatchRewardType at
			// its default.
			if (ValidateJSONValue(node, "class_match_reward_type") && Enum.IsDefined(typeof(ClassMatchRewardType), node["class_match_reward_type"].Value.ToUpperInvariant()))
			{
				ClassMatchRewardType = (ClassMatchRewardType)Enum.Parse(typeof(ClassMatchRewardType), node["class_match_reward_type"].Value.ToUpperInvariant());
			}
		}

	}
}
