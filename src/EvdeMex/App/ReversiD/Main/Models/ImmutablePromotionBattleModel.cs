using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable promotion battle model.
	/// </summary>
	public class ImmutablePromotionBattleModel : AppModel {

		/// <summary>
		/// The type of the progress.
		/// </summary>
		public enum ProgressType {
			WIN,
			LOSE,
			NONE
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EvdeMex.App.ReversiD.Main.Models.ImmutablePromotionBattleModel"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public ImmutablePromotionBattleModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// Gets the battle count.
		/// </summary>
		/// <value>The battle count.</value>
		public int BattleCount{
			get;
			private set;
		}

		/// <summary>
		/// Gets the need win count.
		/// </summary>
		/// <value>The need win count.</value>
		public int NeedWinCount{
			get;
			private set;
		}

		/// <summary>
		/// Gets the progress.
		/// </summary>
		/// <value>The progress.</value>
		public List<ProgressType> Progress{
			get;
			private set;
		}

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			BattleCount = ParseJSONValue<int>(node, "battle_cnt", 0);
			NeedWinCount = ParseJSONValue<int>(node, "need_win_cnt", 0);
			// Progress stays null when the "progress" key is absent, so callers must check it for
			// null before counting or iterating.
			SetProgress(node);
		}

		/// <summary>
		/// Sets the progress.
		/// </summary>
		/// <param name="node">Node.</param>
		private void SetProgress(JSONNode node) {
			if (!ValidateJSONValue(node, "progress")) {
				return;
			}
			Progress = new List<ProgressType>();
			JSONArray array = node["progress"].AsArray;
			for (int index = 0; index < array.Count; index++) {
				// Anything other than exactly "win" or "lose", including different letter case,
				// becomes NONE, so the list length always equals the array length.
				switch (array[index].Value) {
				case "win":
					Progress.Add(ProgressType.WIN);
					break;
				case "lose":
					Progress.Add(ProgressType.LOSE);
					break;
				default:
					Progress.Add(ProgressType.NONE);
					break;
				}
			}
		}
	}
}
