/*
 * Extends the shared ranking model with a cleared floor count, read from the node's
 * "cleared_floor" field with 0 as the default, after the base fields are parsed.
 */
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class TowerRankingModel : RankingModel, ITowerRanking
	{
		public TowerRankingModel (JSONNode node)
			: base (node)
		{

		}

		public int ClearedFloor { get; private set; }

		protected override void Parse (JSONNode node)
		{
			base.Parse (node);

			ClearedFloor = ParseJSONValue (node, "cleared_floor", 0);
		}
	}
}
