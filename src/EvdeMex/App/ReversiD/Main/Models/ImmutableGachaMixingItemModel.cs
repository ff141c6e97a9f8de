/*
 * Parses the weighted item tables in a gacha result's mixing data, keyed as Star3, Star2 or by bag
 * id, and draws one item at random from a chosen table. Each ItemSet keeps item-to-weight pairs
 * and picks one by walking cumulative weights against UnityEngine.Random.value.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableGachaMixingItemModel : AppModel
	{
		public class ItemSet
		{
			private Dictionary<string, float> m_ItemValues = new Dictionary<string, float>();
			public ItemSet(JSONNode node)
			{
				JSONArray array = node.AsArray;

				for (int i = 0, iimax = array.Count; i < iimax; ++i) {
					// Entries whose item or value lookup comes back null are skipped.
					if (null == array[i]["item"] || null == array[i]["value"]) {
						continue;
					}
					// A repeated item name overwrites the earlier weight.
					m_ItemValues[array[i]["item"].Value] = array[i]["value"].AsFloat;
				}
			}

			public string GetRandomItem()
			{
				return GetRandomKey(m_ItemValues);
			}

			/// <summary>
			/// Treats weights as cumulative shares of 1, in the order the dictionary enumerates
			/// them. The first entry whose range holds r, or whose running total reaches 1, is
			/// returned. Example: a 0.3, b 0.5, c 0.4 and r 0.9 give ranges 0–0.3 and 0.3–0.8; c's
			/// total then clamps to 1, so c is chosen. If the weights add up to less than r, the
			/// result is null.
			/// </summary>
			public static string GetRandomKey(Dictionary<string, float> dict)
			{
				string result = null;

				var r = UnityEngine.Random.value;
				var hi = 0f;

				foreach (var item in dict) {
					var lo = hi;
					hi = UnityEngine.Mathf.Min(hi + item.Value, 1f);
					if (lo <= r && r < hi || hi == 1f) {
						result = item.Key;
						break;
					}
				}

				return result;
			}
		}

		private Dictionary<string, ItemSet> m_ItemSets = new Dictionary<string, ItemSet>();

		public ImmutableGachaMixingItemModel(JSONNode node)
		{
			Parse(node);
		}

		public ItemSet this[string key]
		{
			get {
				ItemSet itemSet = null;
				// Unknown keys give null.
				m_ItemSets.TryGetValue(key, out itemSet);
				return itemSet;
			}
		}

		private void Parse(JSONNode node)
		{
			if (ValidateJSONValue(node, "star3")) {
				m_ItemSets["Star3"] = new ItemSet(node["star3"]);
			}

			if (ValidateJSONValue(node, "star2")) {
				m_ItemSets["Star2"] = new ItemSet(node["star2"]);
			}

			if (ValidateJSONValue(node, "gachabags")) {
				JSONArray array = node["gachabags"].AsArray;

				for (int i = 0, iimax = array.Count; i < iimax; ++i) {
					if (null == array[i]["bag"] || null == array[i]["items"]) {
						continue;
					}

					// A bag named Star3 or Star2 would replace the tables stored above.
					m_ItemSets[array[i]["bag"]] = new ItemSet(array[i]["items"]);
				}
			}
		}
	}
}
