/*
 * Reads the result of selling evolution items: the gold figure under "gold" and one
 * EvolutionItemResult per entry of the "evoitem" array, each holding an item id and a count model.
 * EvoItemListModel.MergeSaleResult walks ResultItems and copies each Count.After onto the owned
 * item with the same id.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class EvoItemSaleResultModel : AppModel
	{
		protected List<EvolutionItemResult> mResultItems;

		public EvoItemSaleResultModel(JSONNode node)
		{
			Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0);
			mResultItems = new List<EvolutionItemResult> ();
			var items = node["evoitem"].AsArray;
			foreach(JSONNode item in items)
			{
				var resultItem = new EvolutionItemResult (item);
				mResultItems.Add (resultItem);
			}
		}

		public ImmutableBeforeAfterModel<long> Gold { get; private set; }

		public List<EvolutionItemResult> ResultItems
		{
			get { return mResultItems; }
		}
	}

	public class EvolutionItemResult : AppModel
	{
		public EvolutionItemResult(JSONNode node)
		{
			// Id falls back to null when "evoitem_id" is absent.
			Id = ParseJSONValue(node, "evoitem_id", null as string);
			Count = new ImmutableBeforeAfterModel<int>(node, "count", 0);
		}

		public string Id { get; private set; }

		public ImmutableBeforeAfterModel<int> Count { get; private set; }
	}
}
