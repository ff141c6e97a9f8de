/*
 * Builds an ordered list of battle areas from one JSON node and counts the cleared ones while
 * parsing. Areas are read from the "area" array when it is present, otherwise from the "event"
 * array, and each element goes through BattleAreaModel.Create. LatestReleaseArea uses the cleared
 * count as an index into that list. Callers can look areas up by id, swap in a newer model with
 * the same id, or enumerate the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class BattleAreaListModel : AppModel, IEnumerable
	{
		protected List<BattleAreaModel> mAreas = new List<BattleAreaModel>();

		public int MaxAreaCount
		{
			get;
			private set;
		}

		public int ClearedAreaCount
		{
			get;
			private set;
		}

		public BattleAreaModel this[int index] => mAreas[index];

		public BattleAreaModel LatestReleaseArea
		{
			get
			{
				// Once every area is cleared, the last area is returned. Otherwise the cleared
				// count indexes the next area: with 4 areas and 2 cleared, mAreas[2] is returned.
				if (ClearedAreaCount >= mAreas.Count)
				{
					return mAreas[mAreas.Count - 1];
				}
				return mAreas[ClearedAreaCount];
			}
		}

		public BattleAreaListModel(JSONNode node)
		{
			Parse(node);
		}

		public BattleAreaModel GetBattleArea(string battleId)
		{
			return mAreas.FirstOrDefault((BattleAreaModel i) => i.Id == battleId);
		}

		public void UpdateBattleArea(BattleAreaModel battleArea)
		{
			if (battleArea == null)
			{
				return;
			}
			for (int i = 0; i < mAreas.Count; i++)
			{
				// Every entry with a matching id is replaced. ClearedAreaCount is not recalculated
				// here, so it still reflects the areas that were parsed.
				if (battleArea.Id == mAreas[i].Id)
				{
					mAreas[i] = battleArea;
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<BattleAreaModel>(mAreas);
		}

		private void Parse(JSONNode node)
		{
			if (node == null)
			{
				return;
			}
			// The array key is chosen once for the whole node, so one list never mixes the "area"
			// and "event" arrays.
			string key = (AppModel.ValidateJSONValue(node, "area") ? "area" : "event");
			JSONArray asArray = node[key].AsArray;
			foreach (JSONNode item in asArray)
			{
				BattleAreaModel battleAreaModel = BattleAreaModel.Create(item);
				mAreas.Add(battleAreaModel);
				if (battleAreaModel.Flag == BattleFlag.CLEARED)
				{
					ClearedAreaCount++;
				}
			}
			// MaxAreaCount comes from "area_count", not from the number of parsed areas. It
			// defaults to 0.
			MaxAreaCount = AppModel.ParseJSONValue(node, "area_count", 0);
		}
	}
}
