/*
 * Reads a BW match event area from JSON and tracks its entry team. Parsing runs from the base
 * constructor; this constructor then picks the current schedule, so the ScheduleList read here is
 * already in place.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class BWMatchAreaModel : EventAreaModel
	{
		public BWMatchTeam Team { get; private set; }
		public override BattleType BattleType { get { return global::BattleType.BWMATCH; } }

		public BWMatchAreaModel(JSONNode node) : base(node)
		{
			UpdateSchedule();
		}

		/// <summary>
		/// DeckRuleModel is checked for null here, so a team can be set even when no deck rule
		/// exists.
		/// </summary>
		public void SetTeam(BWMatchTeam entryTeam, DeckMaster deckMaster)
		{
			Team = entryTeam;
			if (DeckRuleModel != null) {
				DeckRuleModel.SetTargetDecKMaster(deckMaster);
			}
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			EventType = BattleEventType.BW;
			Id = ParseJSONValue<string>(node, "bwmatch_id", string.Empty);
			Name = ParseJSONValue<string>(node, "bwmatch_name", string.Empty);
			Num = ParseJSONValue<int>(node, "num", 0);
			ScheduleList = new ImmutableBattleScheduleListModel(node["schedule"]);
			ContinuousWinCount = ParseJSONValue<long>(node, "continuous_win_cnt", 0);
			ParseRewards(node, "today_reward");
			Team = ParseEnum<BWMatchTeam>(node, "team", BWMatchTeam.UNKNOWN);
			// With a known team, the deck key is the team's enum name in lower case plus
			// _deck_type, and it sets the target deck master. Without a team, the code only
			// records whether w_deck_type or b_deck_type names a known deck.
			if (Team != BWMatchTeam.UNKNOWN) {
				var keyString = Team.ToString().ToLowerInvariant() + "_deck_type";
				var deckType = ParseEnum<DeckMaster>(node, keyString, DeckMaster.UNKNOWN);
				DeckRuleModel.SetTargetDecKMaster(deckType);
			} else {
				var targetDeckType = ParseEnum<DeckMaster>(node, "w_deck_type"  , DeckMaster.UNKNOWN);
				var targetBDeckType = ParseEnum<DeckMaster>(node, "b_deck_type"  , DeckMaster.UNKNOWN);
				DeckRuleModel.SetIsExistAnyDeckMasterState((targetDeckType != DeckMaster.UNKNOWN || targetBDeckType != DeckMaster.UNKNOWN));
			}
			Regulation = ParseJSONValue<string>(node, "deck_regulation", string.Empty);   
		}
	}
}
