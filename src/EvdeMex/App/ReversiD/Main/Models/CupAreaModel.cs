/*
 * Cup form of an event area. It parses the cup id and name, rewards, schedule, win streak, ranking
 * and points, and a chain of ranking threshold bands. The constructor refreshes the schedule once
 * the base constructor has finished.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CupAreaModel : EventAreaModel
	{
		public override BattleType BattleType => BattleType.CUP;

		public CupAreaModel(JSONNode node)
			: base(node)
		{
			// UpdateSchedule runs only after the base constructor has returned.
			UpdateSchedule();
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			Id = AppModel.ParseJSONValue(node, "cup_id", string.Empty);
			Name = AppModel.ParseJSONValue(node, "cup_name", string.Empty);
			ParseRewards(node);
			ScheduleList = new ImmutableBattleScheduleListModel(node["schedule"]);
			ContinuousWinCount = AppModel.ParseJSONValue(node, "continuous_win_cnt", 0L);
			RankingRecord = AppModel.ParseJSONValue(node, "ranking_record", 0);
			Ranking = AppModel.ParseJSONValue(node, "ranking", 0L);
			Point = AppModel.ParseJSONValue(node, "point", 0L);
			ParseRankingThreshold(node);
		}

		private void ParseRankingThreshold(JSONNode node)
		{
			base.RankingThresholds = new List<ImmutableRankingThresholdModel>();
			// A null node leaves an empty threshold list rather than null.
			if (node == null)
			{
				return;
			}
			// The bands are chained: each one starts one past the previous band's To. For example,
			// To values 10 and 100 give bands 1–10 and 11–100. AddRange enumerates the Select
			// immediately and in order, so the captured from advances correctly.
			long from = 1L;
			base.RankingThresholds.AddRange(node["ranking_threshold"].AsArray.Childs.Select((JSONNode item) =>
			{
				ImmutableRankingThresholdModel model = new ImmutableRankingThresholdModel(from, item);
				from = model.To + 1L;
				return model;
			}));
		}
	}
}
