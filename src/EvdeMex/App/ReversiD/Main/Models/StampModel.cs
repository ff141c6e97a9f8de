/*
 * Parses one stamp: its id, category, time obtained, new flag and how-to-get text. A stamp counts
 * as obtained only when its get time is positive, so the fallback of 0 means not obtained.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class StampModel : AppModel, IStampInfo, IStamp
	{
		public StampModel(JSONNode node)
		{
			Parse(node);
		}

		public string Id {
			get;
			private set;
		}

		public int CategoryId {
			get;
			private set;
		}

		public double GetTime {
			get;
			private set;
		}

		public bool IsGet {
			get {
				return GetTime > 0;
			}
		}

		public bool IsNew {
			get;
			private set;
		}

		public string HowToGet {
			get;
			private set;
		}

		/// <summary>
		/// Not set by Parse. StampSetModel writes it as [set index, position within set], and it
		/// stays null for stamps that belong to no set.
		/// </summary>
		public int[] SetIndex {
			get;
			set;
		}

		void Parse(JSONNode node)
		{
			Id = ParseJSONValue (node, "stamp_id", null);
			CategoryId = ParseJSONValue (node, "category_id", -1);
			GetTime = ParseJSONValue (node, "get_time", 0d);
			IsNew = ParseJSONValue(node, "is_new", false);
			HowToGet = ParseJSONValue (node, "how_to_get", null);
		}
	}
}
