/*
 * Event area that only reports CPU_EVENT as its battle type. All of its parsing comes from
 * EventAreaModel.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CpuEventAreaModel : EventAreaModel
	{
		public override BattleType BattleType => BattleType.CPU_EVENT;

		public CpuEventAreaModel(JSONNode node)
			: base(node)
		{
		}
	}
}
