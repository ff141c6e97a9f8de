/*
 * Quest area: the standard battle area parse plus the "bonus_area" flag, which defaults to false.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class QuestAreaModel : BattleAreaModel
	{
		public override BattleType BattleType => BattleType.QUEST;

		public QuestAreaModel(JSONNode node)
			: base(node)
		{
		}

		protected override void Parse(JSONNode node)
		{
			base.Parse(node);
			IsBonusArea = AppModel.ParseJSONValue(node, "bonus_area", false);
		}
	}
}
