using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable season report list model.
	/// </summary>
	public class ImmutableSeasonReportListModel : AppModel, IEnumerable {
		private List<ISeasonReport> mList;

		/// <summary>
		/// Initializes a new instance of the <see cref="EvdeMex.App.ReversiD.Main.Models.ImmutableSeasonReportListModel"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public ImmutableSeasonReportListModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count {
			get {
				return mList.Count;
			}
		}

		/// <summary>
		/// Gets the <see cref="EvdeMex.App.ReversiD.Main.Models.ImmutableSeasonReportListModel"/> at the specified index.
		/// </summary>
		/// <param name="index">Index.</param>
		public ISeasonReport this[int index] {
			get {
				return mList[index];
			}
		}

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<ISeasonReport>(mList);
		}
		#region Privates

		/// <summary>
		/// Parse the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse(JSONNode node) {
			// The list is created before the null check, so Count and the indexer work on an empty
			// list even when the node is null.
			mList = new List<ISeasonReport>();
			if (node == null) {
				return;
			}
			// A missing "season_list" gives a node whose Count is taken as the loop bound, and
			// each entry is wrapped as an ImmutableSeasonReportModel.
			JSONNode seasonNode = node["season_list"];
			for (int i = 0, context = seasonNode.Count; i < context; i++) {
				mList.Add(new ImmutableSeasonReportModel(seasonNode[i]));
			}
		}
		#endregion
	}
}
