/*
 * Defines the read-only shape of a stamp category and a JSON-backed class that reads the category
 * id, the type id and the label. Missing ids become -1 and a missing label becomes null.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IStampCategory
	{
		int Id{ get; }

		int TypeId { get; }

		string Label { get; }
	}

	public class StampCategory : AppModel, IStampCategory
	{
		public StampCategory (JSONNode node)
		{
			Parse (node);
		}

		public int Id {
			get;
			private set;
		}

		public int TypeId {
			get;
			private set;
		}

		public string Label {
			get;
			private set;
		}

		void Parse(JSONNode node)
		{
			Id = ParseJSONValue (node, "category_id", -1);
			TypeId = ParseJSONValue (node, "type_id", -1);
			Label = ParseJSONValue (node, "label", null);
		}
	}
}
