/*
 * Parses one ranking entry: the user built from the same node, plus the rank and the point, both 0
 * when absent. Parse is virtual and Point has a protected setter, so a subclass can read more
 * fields or replace the point value.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class RankingModel : AppModel, IRanking
	{
		public RankingModel(JSONNode node)
		{
			Parse(node);
		}

		public IUser User {
			get;
			private set;
		}

		public long Ranking {
			get;
			private set;
		}

		public long Point {
			get;
			protected set;
		}

		protected virtual void Parse (JSONNode node)
		{
			User = new UserModel(node);
			Ranking = ParseJSONValue (node, "ranking", 0L);
			Point = ParseJSONValue (node, "point", 0L);
		}
	}
}
