/*
 * Reads the array under the card key of a JSON node into a list of ImmutableCardModel. The list is
 * exposed only for reading, through Count, an indexer and a non-generic enumerator.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableReferenceDetailListModel : AppModel, IEnumerable
	{
		private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();

		public ImmutableReferenceDetailListModel(JSONNode node)
		{
			this.Parse(node);
		}

		public int Count
		{
			get { return this.mCards.Count; }
		}

		public ImmutableCardModel this[int index]
		{
			get { return this.mCards[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableCardModel>(this.mCards);
		}

		private void Parse(JSONNode node)
		{
			// A null node, or one whose card entry compares equal to null, leaves the list empty
			// instead of failing.
			if (node == null)
			{
				return;
			}
			if (node["card"] == null)
			{
				return;
			}
			var array = node["card"].AsArray;

			foreach (JSONNode child in array)
			{
				var item = new ImmutableCardModel(child);
				this.mCards.Add(item);
			}
		}
	}
}
