/*
 * Shared base for event areas. It adds the event type, stamina, description link, map type, win
 * and play counts, and optional BGM settings to the battle area parse. Subclasses call base.Parse
 * first and then overwrite the id, name and other fields with their own keys. ParseRewards is a
 * helper that subclasses call explicitly.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public abstract class EventAreaModel : BattleAreaModel
	{
		public EventAreaModel(JSONNode node)
			: base(node)
		{
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			EventType = AppModel.ParseEnum(node, "event_type", BattleEventType.UNKNOWN);
			DefaultStamina = AppModel.ParseJSONValue(node, "stamina", 0);
			DescriptionURL = AppModel.ParseJSONValue(node, "desc_url", (string)null);
			MapTypeId = AppModel.ParseJSONValue(node, "map_type_id", (string)null);
			WinCount = AppModel.ParseJSONValue(node, "win_cnt", 0);
			PlayCount = AppModel.ParseJSONValue(node, "play_cnt", 0);
			// The BGM and click settings are read only from the "extra" object. Each one defaults
			// to an empty string when that object exists but lacks the key.
			if (AppModel.ValidateJSONValue(node, "extra"))
			{
				Extra = node["extra"];
				EventPageBgm = AppModel.ParseJSONValue(Extra, "event_page_bgm", string.Empty);
				BattleBgm = AppModel.ParseJSONValue(Extra, "battle_bgm", string.Empty);
				WinBgm = AppModel.ParseJSONValue(Extra, "win_bgm", string.Empty);
				LoseBgm = AppModel.ParseJSONValue(Extra, "lose_bgm", string.Empty);
				StageSelectClick = AppModel.ParseJSONValue(Extra, "stage_select_click", string.Empty);
			}
		}

		/// <summary>
		/// Rewards always starts as a new list, so a call replaces any earlier rewards. A missing
		/// key or an empty array leaves the list empty. The key can be overridden and defaults to
		/// "reward".
		/// </summary>
		protected void ParseRewards(JSONNode node, string key = "reward")
		{
			Rewards = new List<ImmutableRewardModel>();
			if (node[key] != null)
			{
				JSONArray asArray = node[key].AsArray;
				if (asArray.Count != 0)
				{
					foreach (JSONNode item in asArray)
					{
						ImmutableRewardModel model = new ImmutableRewardModel(item);
						Rewards.Add(model);
					}
				}
			}
		}
	}
}
