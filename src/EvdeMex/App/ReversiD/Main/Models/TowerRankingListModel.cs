/*
 * Holds a tower ranking page: the player's own rank from "my_ranking" and one TowerRankingModel
 * per "ranking" entry, reachable by index or by enumeration in response order.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class TowerRankingListModel : AppModel, IEnumerable
	{
		private List<TowerRankingModel> mList = new List<TowerRankingModel>();

		public TowerRankingListModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// 自分のランキング順位
		/// </summary>
		public int MyRanking { get; private set; }
		
		/// <summary>
		/// 結果の件数
		/// </summary>
		/// <value>The result count.</value>
		public int ResultCount { get { return mList.Count; }}

		public TowerRankingModel this[int index]
		{
			get { return mList[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<TowerRankingModel>(mList);
		}
		private void Parse(JSONNode node)
		{
			// With a null node the list stays empty and MyRanking keeps 0, not the -1 used when
			// only the key is missing.
			if (node == null)
			{
				return;
			}
			MyRanking = ParseJSONValue(node, "my_ranking", -1);
			var array = node["ranking"].AsArray;
			foreach(JSONNode n in array)
			{
				mList.Add(new TowerRankingModel(n));
			}
		}
	}
}
