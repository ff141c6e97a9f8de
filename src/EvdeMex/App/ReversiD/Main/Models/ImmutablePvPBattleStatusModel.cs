/*
 * Turns a PvP status response into a maintenance flag and a message to show.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePvPBattleStatusModel : AppModel
	{
		public ImmutablePvPBattleStatusModel(JSONNode node)
		{
			Parse(node);
		}

		public bool IsMaintenance
		{
			get;
			private set;
		}

		public string MaintenanceMessage
		{
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			// Any status other than "ok" means maintenance. Because "ok" is the default, a missing
			// status does not.
			IsMaintenance = ParseJSONValue<string>(node, "status", "ok") != "ok";
      MaintenanceMessage = ParseJSONValue<string>(node, "message", "ただいまメンテナンス中です。");
    }
  }
}
