/*
 * Colosseum form of an event area. It runs the shared event parse first, then replaces the id and
 * name with the colosseum keys. It then derives a short id, links to a target cup, caps the win
 * count for display, and reads the banner and rewards.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ColosseumAreaModel : EventAreaModel
	{
		private const int COLOSSEUM_MAX_DISPLAY_WIN_COUNT = 9999;

		public override BattleType BattleType => BattleType.COLOSSEUM;

		public ColosseumAreaModel(JSONNode node)
			: base(node)
		{
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			Id = AppModel.ParseJSONValue(node, "colosseum_id", string.Empty);
			Name = AppModel.ParseJSONValue(node, "colosseum_name", string.Empty);
			// The short id is the second hyphen-separated segment. "x-7" gives "7" and "a-b-c"
			// gives "b". An id without a hyphen is used whole.
			string[] array = Id.Split('-');
			ColosseumShortId = ((array.Length >= 2) ? array[1] : Id);
			TargetCupId = AppModel.ParseJSONValue(node, "target_cup_id", (string)null);
			// The area counts as a cup colosseum only when target_cup_id is present and non-empty.
			IsCupColosseum = !string.IsNullOrEmpty(TargetCupId);
			// WinCount was set by the base parse, so it is capped afterward. A count of 12000
			// becomes 9999.
			if (WinCount > COLOSSEUM_MAX_DISPLAY_WIN_COUNT)
			{
				WinCount = COLOSSEUM_MAX_DISPLAY_WIN_COUNT;
			}
			BannerId = AppModel.ParseJSONValue(node, "banner_id", (string)null);
			ParseRewards(node);
		}
	}
}
