/*
 * Custom battle room form of an event area. On top of the event fields it parses the promoter, bet
 * coins, password data, bonus flag, tag, member counts, board ids, tickers, top ranking and deck
 * regulation. IsJoined has a public setter, and UpdateCurrentUserNum lets callers change the
 * member count after parsing. The list properties are always non-null, and are empty when their
 * keys are absent.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CustomBattleAreaModel : EventAreaModel, ICustomBattleArea, IBattleArea, ITribeFilterable
	{
		public override BattleType BattleType => BattleType.CUSTOM_BATTLE;

		/// <summary>
		/// IsJoined is the only property here with a public setter.
		/// </summary>
		public bool IsJoined
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			set;
		}

		public IUser Promoter
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int BetBattleCoin
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool ExistsPassword
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string Password
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public bool IsBonus
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public string Tag
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int CapacityUserNum
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int CurrentUserNum
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public int NeedUserNum
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		/// <summary>
		/// This is computed on read, so it follows UpdateCurrentUserNum. For example, current 3 and
		/// need 4 give true.
		/// </summary>
		public bool IsShortUserNum => CurrentUserNum < NeedUserNum;

		public List<string> BoardIdList
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public List<ITicker> TickerList
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public List<ICustomBattleRanking> TopRanking
		{
			[CompilerGenerated]
			get;
			[CompilerGenerated]
			private set;
		}

		public CustomBattleAreaModel(JSONNode node)
			: base(node)
		{
			// The schedule refresh runs only after the base constructor has returned.
			UpdateSchedule();
		}

		/// <summary>
		/// Only the member count changes. Capacity and the required count stay as parsed.
		/// </summary>
		public void UpdateCurrentUserNum(int newValue)
		{
			CurrentUserNum = newValue;
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			base.Id = AppModel.ParseJSONValue(node, "custom_battle_id", string.Empty);
			base.Name = AppModel.ParseJSONValue(node, "custom_battle_name", string.Empty);
			base.ScheduleList = new ImmutableBattleScheduleListModel(node["schedule"]);
			base.ContinuousWinCount = AppModel.ParseJSONValue(node, "continuous_win_cnt", 0L);
			base.Ranking = AppModel.ParseJSONValue(node, "ranking", 0L);
			// A UserModel is always built, even when "promoter_user" is missing.
			Promoter = new UserModel(node["promoter_user"]);
			// The default of -1 keeps a missing bet distinct from a bet of 0.
			BetBattleCoin = AppModel.ParseJSONValue(node, "bet_battle_coin", -1);
			ExistsPassword = AppModel.ParseJSONValue(node, "exists_password", false);
			Password = AppModel.ParseJSONValue(node, "password", (string)null);
			IsBonus = AppModel.ParseJSONValue(node, "is_bonus", false);
			Tag = AppModel.ParseJSONValue(node, "tag", (string)null);
			CapacityUserNum = AppModel.ParseJSONValue(node, "capacity_user_num", 0);
			CurrentUserNum = AppModel.ParseJSONValue(node, "current_user_num", 0);
			NeedUserNum = AppModel.ParseJSONValue(node, "need_user_num", 0);
			base.Point = AppModel.ParseJSONValue(node, "point", 0L);
			List<string> list = new List<string>();
			if (AppModel.ValidateJSONValue(node, "board_id_list"))
			{
				foreach (JSONNode item in node["board_id_list"].AsArray)
				{
					// Each array element is added through its implicit conversion to string.
					list.Add(item);
				}
			}
			BoardIdList = list;
			TickerList = new List<ITicker>();
			if (AppModel.ValidateJSONValue(node, "ticker"))
			{
				foreach (JSONNode item2 in node["ticker"].AsArray)
				{
					TickerModel model = new TickerModel(item2);
					TickerList.Add(model);
				}
			}
			TopRanking = new List<ICustomBattleRanking>();
			if (AppModel.ValidateJSONValue(node, "top_ranking"))
			{
				foreach (JSONNode item3 in node["top_ranking"].AsArray)
				{
					CustomBattleRankingModel model2 = new CustomBattleRankingModel(item3);
					TopRanking.Add(model2);
				}
			}
			// The regulation comes from "deck_regulation" and defaults to an empty string.
			Regulation = AppModel.ParseJSONValue(node, "deck_regulation", string.Empty);
		}
	}
}
