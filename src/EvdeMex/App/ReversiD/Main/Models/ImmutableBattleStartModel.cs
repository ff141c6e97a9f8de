/*
 * Reads the battle-start reply from a JSON node into read-only properties: stamina before and
 * after, battle number, first-play and retry flags, a clear-count cap, an event coin id and, from
 * a nested "extra" object, sound and click names. The constructor runs Parse once, so the values
 * are fixed after construction except in subclasses, which can reassign the protected setters.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable battle start model.
	/// 模式BattleStart参数
    /// </summary>
	public class ImmutableBattleStartModel : AppModel {
			
		public ImmutableBattleStartModel(JSONNode node)
		{
			Parse(node);
		}
		
		public int StaminaBefore { get; private set; }
		
		public int StaminaAfter { get; private set; }
		
		public string BattleNo { get; protected set; }
		
		public bool IsFirstPlay { get; protected set; }

		public bool HaveChanceFirstPlayReward { get; protected set; }

		public bool IsRetryEnable { get; protected set; }

		/// <summary>
		/// Holds int.MaxValue when the reply carries no "can_clear_cnt" key (see Parse).
		/// </summary>
		public int CanClearCount { get; private set; }

		public string EventPageBgm { get; protected set; }

		public string BattleBgm { get; protected set; }

		public string WinBgm { get; protected set; }

		public string LoseBgm { get; protected set; }

		public string StageSelectClick { get; protected set; }

		public string EventCoinId { get; protected set; }
		
		public override string ToString ()
		{
			return string.Format("[ImmutableBattleStartModel: StaminaBefore={0}, StaminaAfter={1}, BattleNo={2}, IsFirstPlay={3}, HaveChanceFirstPlayReward={4}, IsRetryEnable={5}, EventPageBgm={6}, WinBgm={7}, LoseBgm={8}, StageSelectClick={9}]", StaminaBefore, StaminaAfter, BattleNo, IsFirstPlay, HaveChanceFirstPlayReward, IsRetryEnable, EventPageBgm, WinBgm, LoseBgm, StageSelectClick);
		}
		
		/// <summary>
		/// The constructor calls this method, so an override in a subclass runs before that
		/// subclass's own constructor body.
		/// </summary>
		protected virtual void Parse(JSONNode node)
		{
			StaminaBefore = ParseJSONValue(node, "stamina_before", 0);
			StaminaAfter = ParseJSONValue(node, "stamina_after", 0);
			BattleNo = ParseJSONValue(node, "battle_no", string.Empty);
			IsFirstPlay = ParseJSONValue(node, "is_first_play", false);
			HaveChanceFirstPlayReward = ParseJSONValue(node, "have_chance_first_play_reward", false);
			// retry_enable passes true as its fallback argument, while the other two flags pass
			// false.
			IsRetryEnable = ParseJSONValue(node, "retry_enable", true);
			EventCoinId = ParseJSONValue(node, "event_coin_id", string.Empty);

			if (ValidateJSONValue(node, "can_clear_cnt"))
			{
				CanClearCount = ParseJSONValue(node, "can_clear_cnt", 0);
			}
			else
			{
				// int.MaxValue rather than 0 is used when the key is absent, so a missing cap
				// gives the highest possible count instead of zero.
				CanClearCount = int.MaxValue;
			}

			// Without an "extra" key, BattleBgm, EventPageBgm, WinBgm, LoseBgm and
			// StageSelectClick are never assigned and stay null, not string.Empty.
			if (ValidateJSONValue(node, "extra"))
			{
				BattleBgm = ParseJSONValue(node["extra"], "battle_bgm", string.Empty);
				EventPageBgm = ParseJSONValue(node["extra"], "event_page_bgm", string.Empty);
				WinBgm = ParseJSONValue(node["extra"], "win_bgm", string.Empty);
				LoseBgm = ParseJSONValue(node["extra"], "lose_bgm", string.Empty);
				StageSelectClick = ParseJSONValue(node["extra"], "stage_select_click", string.Empty);
			}
		}
		
    }

}
