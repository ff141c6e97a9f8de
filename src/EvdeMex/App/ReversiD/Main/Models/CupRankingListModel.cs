/*
 * Holds the ranking entries parsed from a node's "ranking" array as ICupRanking items, with a
 * count, an indexer and enumeration over them. A subclass can override CreateRankingModel to build
 * a different ranking type for each array item.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class CupRankingListModel : AppModel, IEnumerable
	{
		List<ICupRanking> mList;

		public CupRankingListModel (JSONNode node)
		{
			// The list must exist before Parse, because Parse appends to it.
			mList = new List<ICupRanking> ();
			Parse (node);
		}

		public int Count {
			get {
				return mList.Count;
			}
		}

		public ICupRanking this [int index] {
			get {
				return mList [index];
			}
		}

		public IEnumerator GetEnumerator ()
		{
			return new ListEnumerator<ICupRanking> (mList);
		}

		public override string ToString ()
		{
			return string.Format ("[ImmutableCupRankingListModel: Count={0}]", Count);
		}

		protected virtual ICupRanking CreateRankingModel (JSONNode itemNode)
		{
			return new CupRankingModel (itemNode);
		}

		void Parse (JSONNode node)
		{
			// A node without a valid "ranking" value leaves the list empty, so Count is 0.
			if (!ValidateJSONValue (node, "ranking")) {
				return;
			}

			var dataNode = node ["ranking"].AsArray;
			foreach (JSONNode itemNode in dataNode) {
				mList.Add (CreateRankingModel (itemNode));
			}
		}
	}
}
