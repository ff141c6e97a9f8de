/*
 * Parses one cup event's JSON node into its battle area, deck type, result messages and daily
 * battle-count limit. It also answers how many battles are left today. Parse runs once, from the
 * constructor, and the two count queries only read the values it set.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CupInfoModel : AppModel
	{
		public CupInfoModel (JSONNode node)
		{
			Parse (node);
		}

		public BattleAreaModel BattleArea { get; private set; }

		public DeckTypeInfoModel DeckTypeInfo { get; private set; }

		public ResultMessageListModel ResultMessageList { get; private set; }

		public bool IsCountLimited { get; private set; }

		public int TodayBattleCount { get; private set; }

		public int TodayBattleCountLimit { get; private set; }

		public long BattleCountResetTime { get; private set; }

		public void ClearResultMessageList()
		{
			ResultMessageList = null;
		}

		public int GetTodayBattleRestCount()
		{
			// NOTE 制限なしの場合
			if (!IsCountLimited)
			{
				// -1 stands for "no limit", not for "none left".
				return -1;
			}

			// For example, a limit of 5 and a count of 3 gives 2. The result can go negative when
			// the count is above the limit.
			return TodayBattleCountLimit - TodayBattleCount;
		}

		public bool IsReachTodayBattleLimitCount()
		{
			// NOTE 制限なしの場合
			if (!IsCountLimited)
			{
				return false;
			}

			// Also true when the rest is negative; for example, a count of 6 against a limit of 5
			// gives -1.
			return GetTodayBattleRestCount() <= 0;
		}

		private void Parse(JSONNode node)
		{
			// The caller's node is changed here, before it is handed to the three sub-model
			// constructors below.
			node["event_type"] = BattleEventType.CP.ToString().ToLowerInvariant();

			BattleArea = BattleAreaModel.Create(node);
			ResultMessageList = new ResultMessageListModel(node);
			DeckTypeInfo = new DeckTypeInfoModel(DeckType.CUP, node);

			TodayBattleCount = ParseJSONValue(node, "today_battle_cnt", -1);
			TodayBattleCountLimit = ParseJSONValue(node, "battle_cnt_limit", -1);
			// A missing battle_cnt_limit falls back to -1, and that value is what marks the cup as
			// unlimited.
			IsCountLimited = (TodayBattleCountLimit != -1);
			BattleCountResetTime = ParseJSONValue(node, "battle_cnt_reset_time", -1L);
		}
	}
}
