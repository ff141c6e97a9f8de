using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable season report detail model.
	/// </summary>
	public class ImmutableSeasonReportDetailModel : AppModel {
		/// <summary>
		/// Initializes a new instance of the <see cref="EvdeMex.App.ReversiD.Main.Models.ImmutableSeasonReportDetailModel"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public ImmutableSeasonReportDetailModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// Gets the status.
		/// </summary>
		/// <value>The status.</value>
		public ImmutableClassMatchStatusModel Status{
			get;
			private set;
		}

		/// <summary>
		/// Gets the battle record.
		/// </summary>
		/// <value>The battle record.</value>
		public ImmutableBattleRecordModel BattleRecord{
			get;
			private set;
		}

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			// Status reads the same node as the report itself, while the battle record reads only
			// its nested "battle_record" object.
			Status = new ImmutableClassMatchStatusModel(node);
			BattleRecord = new ImmutableBattleRecordModel(node["battle_record"]);
		}
	}
}
