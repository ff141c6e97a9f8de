using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable season report model.
	/// </summary>
	public class ImmutableSeasonReportModel : AppModel, ISeasonReport {
		/// <summary>
		/// Initializes a new instance of the <see cref="EvdeMex.App.ReversiD.Main.Models.ImmutableSeasonReportModel"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public ImmutableSeasonReportModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// Gets the season.
		/// </summary>
		/// <value>The season.</value>
		public string Season{
			get;
			private set;
		}

		/// <summary>
		/// Gets the season battle to time.
		/// </summary>
		/// <value>The season battle to time.</value>
		public double SeasonBattleToTime{
			get;
			private set;
		}

		/// <summary>
		/// Gets the season totalize to time.
		/// </summary>
		/// <value>The season totalize to time.</value>
		public double SeasonTotalizeToTime{
			get;
			private set;
		}

		/// <summary>
		/// Gets the display name of the season.
		/// </summary>
		/// <value>The display name of the season.</value>
		public string DisplaySeasonName {
			get;
			private set;
		}

		/// <summary>
		/// Determines whether given time in totalization term.
		/// </summary>
		/// <returns><c>true</c> if the given time is in the totalization term; otherwise, <c>false</c>.</returns>
		/// <param name="now">Current time</param>
		public bool IsTotalization(double now) {
			// The window runs from the end of the battle period to the end of the totalization
			// period.
			return DateTimeUtils.IsDuration(now, SeasonBattleToTime, SeasonTotalizeToTime);
		}
		#region Privates

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			// Season stays null when missing; Substring then throws and the catch sets
			// DisplaySeasonName to "?".
			Season = ParseJSONValue<string>(node, "season", null);
			SeasonBattleToTime = ParseJSONValue<double>(node, "season_battle_to_time", 0);
			SeasonTotalizeToTime = ParseJSONValue<double>(node, "season_totalize_to_time", 0);
			try {
				// The first four characters are split from the rest with a dot, e.g. "201905"
				// becomes "2019.05". Strings shorter than four characters throw and fall back to
				// "?".
				DisplaySeasonName = Season.Substring(0, 4) + "." + Season.Substring(4);
			} catch (System.Exception) {
				DisplaySeasonName = "?";
			}
		}
		#endregion
	}
}
