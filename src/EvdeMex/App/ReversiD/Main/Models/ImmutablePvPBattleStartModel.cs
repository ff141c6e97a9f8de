/*
 * Parses the start of a PvP battle: the battle number, both sides' streaks and rankings, team
 * colours and names, and an optional raw stamp set.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePvPBattleStartModel : AppModel
	{
		public ImmutablePvPBattleStartModel(JSONNode node)
		{
			Parse(node);
		}

		public string BattleNo { get; protected set; }
		public int OwnerContinuousWinCount { get; protected set; }
		public int OpponentContinuousWinCount { get; protected set; }
		public int OwnerRanking { get; protected set; }
		public int OpponentRanking { get; protected set; }
		public BWMatchTeam BWOwnerTeam { get; protected set; }
		public BWMatchTeam BWOpponentTeam { get; protected set; }
		public string BlackTeamName { get; protected set; }
		public string WhiteTeamName { get; protected set; }
		public JSONNode StampNode { get; protected set; }

		/// <summary>
		/// Lists every parsed property, including the raw StampNode.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				"[ImmutablePvPBattleStartModel: BattleNo={0}, OwnerContinuousWinCount={1}, OpponentContinuousWinCount={2}, OwnerRanking={3}, OpponentRanking={4}, BWOwnerTeam={5}, BWOpponentTeam={6}, BlackTeamName={7}, WhiteTeamName={8}, StampNode={9}]",
				BattleNo, OwnerContinuousWinCount, OpponentContinuousWinCount, OwnerRanking, OpponentRanking, BWOwnerTeam,
				BWOpponentTeam, BlackTeamName, WhiteTeamName, StampNode);
		}

		/// <summary>
		/// Virtual with protected setters, so a subclass can override it and add fields. The
		/// constructor calls it.
		/// </summary>
		protected virtual void Parse(JSONNode node)
		{
			BattleNo = ParseJSONValue<string>(node, "pvp_battle_no", string.Empty);
			OwnerContinuousWinCount = ParseJSONValue<int>(node, "owner_continuous_win_cnt", 0);
			OpponentContinuousWinCount = ParseJSONValue<int>(node, "opponent_continuous_win_cnt", 0);
			OwnerRanking = ParseJSONValue<int>(node, "owner_ranking", 0);
			OpponentRanking = ParseJSONValue<int>(node, "opponent_ranking", 0);
			// A missing or unmatched team value falls back to BWMatchTeam.UNKNOWN.
			BWOwnerTeam = ParseEnum<BWMatchTeam>(node, "owner_team", BWMatchTeam.UNKNOWN);
			BWOpponentTeam = ParseEnum<BWMatchTeam>(node, "opponent_team", BWMatchTeam.UNKNOWN);
			BlackTeamName = ParseJSONValue<string>(node, "b_team_name", string.Empty);
			WhiteTeamName = ParseJSONValue<string>(node, "w_team_name", string.Empty);
			// StampNode stays null unless stamp_set validates. When present, it keeps the raw JSON
			// subtree for callers to read.
			if (ValidateJSONValue(node, "stamp_set"))
			{
				StampNode = node["stamp_set"];
			}
		}
	}
}
