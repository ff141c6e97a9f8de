/*
 * Groups helper users by tribe from the "helper_list" object, along with a sort order string.
 * Parse fills the god, demon and dragon buckets in turn from the JSON keys "god", "evil" and
 * "dragon". Each of those three tribes gets a list even when its key is absent.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class BattleHelperListModel : AppModel
	{
		private Dictionary<Tribe, List<BattleHelperModel>> mHelperDic;

		public string SortOrder
		{
			get;
			private set;
		}

		public List<BattleHelperModel> this[Tribe type]
		{
			get
			{
				List<BattleHelperModel> result = null;
				// Only these three tribes are mapped. Any other Tribe value returns null rather
				// than a list.
				switch (type)
				{
				case Tribe.GOD:
					result = mHelperDic[Tribe.GOD];
					break;
				case Tribe.DEMON:
					result = mHelperDic[Tribe.DEMON];
					break;
				case Tribe.DRAGON:
					result = mHelperDic[Tribe.DRAGON];
					break;
				}
				return result;
			}
		}

		public BattleHelperListModel(JSONNode node)
		{
			mHelperDic = new Dictionary<Tribe, List<BattleHelperModel>>();
			Parse(node);
		}

		private void Parse(JSONNode node)
		{
			JSONNode jSONNode = node["helper_list"];
			// SortOrder is read from inside "helper_list" and defaults to an empty string.
			SortOrder = AppModel.ParseJSONValue(jSONNode, "sort_order", string.Empty);
			ParseByType(jSONNode, Tribe.GOD);
			ParseByType(jSONNode, Tribe.DEMON);
			ParseByType(jSONNode, Tribe.DRAGON);
		}

		private void ParseByType(JSONNode node, Tribe type)
		{
			List<BattleHelperModel> list = new List<BattleHelperModel>();
			string key = ToKey(type);
			// The empty list is stored before the key is validated. A tribe with no JSON array
			// therefore yields an empty list instead of a missing dictionary entry.
			mHelperDic[type] = list;
			if (AppModel.ValidateJSONValue(node, key))
			{
				foreach (JSONNode item in node[key].AsArray)
				{
					BattleHelperModel model = new BattleHelperModel(item);
					list.Add(model);
				}
				mHelperDic[type] = list;
			}
		}

		/// <summary>
		/// A new mapping is built on every call. A tribe outside the three entries would make the
		/// dictionary lookup throw.
		/// </summary>
		private string ToKey(Tribe type)
		{
			return new Dictionary<Tribe, string>
			{
				{
					Tribe.GOD,
					"god"
				},
				{
					Tribe.DEMON,
					"evil"
				},
				{
					Tribe.DRAGON,
					"dragon"
				}
			}[type];
		}
	}
}
