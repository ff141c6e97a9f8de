/*
 * Holds the evolution item types from "evoitem_type" in response order, each with its index as
 * Order. A full list, a visible list and a lookup by type string are kept. UpdateInSession trims
 * only the visible list, so GetTypeOrder still answers for every parsed type.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class EvoItemTypeInfoListModel : AppModel, IEvoItemTypeInfoList
	{
		private List<EvoItemTypeInfo> mOriginalTypeInfos;
		private List<EvoItemTypeInfo> mTypeInfos;
		private Dictionary<string, EvoItemTypeInfo> mTypeStrInfos;

		public EvoItemTypeInfoListModel(JSONNode node)
		{
			Parse(node);
		}

		public int Count
		{
			get { return mTypeInfos.Count; }
		}

		public IEvoItemTypeInfo this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					return null;
				}
				return mTypeInfos[index];
			}
		}

		public int GetTypeOrder(string typeStr)
		{
			EvoItemTypeInfo typeInfo = null;
			if (mTypeStrInfos.TryGetValue(typeStr, out typeInfo))
			{
				return typeInfo.Order;
			}
			// Unknown types return 0, the same Order as the first listed type, so in a sort they
			// group with it.
			return 0;
		}

		public void UpdateInSession(HashSet<string> typeStrsInSession)
		{
			// Rebuilds from the full list each time in the original order; types [A, B, C] with
			// only C and A in session give [A, C].
			mTypeInfos.Clear();
			for (var i = 0; i < mOriginalTypeInfos.Count; i++)
			{
				if (typeStrsInSession.Contains(mOriginalTypeInfos[i].TypeStr))
				{
					mTypeInfos.Add(mOriginalTypeInfos[i]);
				}
			}
		}

		private void Parse(JSONNode node)
		{
			mOriginalTypeInfos = new List<EvoItemTypeInfo>();
			mTypeInfos = new List<EvoItemTypeInfo>();
			mTypeStrInfos = new Dictionary<string, EvoItemTypeInfo>();
			if (ValidateJSONValue(node, "evoitem_type"))
			{
				var items = node["evoitem_type"].AsArray;
				for (var i = 0; i < items.Count; i++)
				{
					var typeInfo = new EvoItemTypeInfo(items[i], i);
					mOriginalTypeInfos.Add(typeInfo);
					mTypeInfos.Add(typeInfo);
					// A repeated type string maps to its last entry.
					mTypeStrInfos[typeInfo.TypeStr] = typeInfo;
				}
			}
		}
	}

	public class EvoItemTypeInfo : AppModel, IEvoItemTypeInfo
	{
		public EvoItemTypeInfo(JSONNode node, int order)
		{
			Type = ParseEnum(node, "type", EvolutionItemType.OTHER);
			TypeStr = ParseJSONValue(node, "type", string.Empty);
			Label = ParseJSONValue(node, "label", string.Empty);
			Order = order;
		}

		public EvolutionItemType Type { get; private set; }

		public string TypeStr { get; private set; }

		public string Label { get; private set; }

		public int Order { get; private set; }
	}
}
