/*
 * Parses one ticker entry's type and text, falling back to UNKNOWN and to an empty string.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class TickerModel : AppModel, ITicker
	{
		public TickerModel (JSONNode node)
		{
			Parse(node);
		}

		public TickerType Type {
			get;
			private set;
		}

		public string Text {
			get;
			private set;
		}

		void Parse(JSONNode node)
		{
			Type = ParseEnum (node, "type", TickerType.UNKNOWN);
			Text = ParseJSONValue (node, "text", string.Empty);
		}

	}
}
