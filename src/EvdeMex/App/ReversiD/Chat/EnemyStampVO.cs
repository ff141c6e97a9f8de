/*
 * Holds one enemy stamp entry: the NPC action that triggers it, the stamp ID and a weight. It is
 * built either from a SimpleJSON node or by Newtonsoft.Json through the annotated constructor.
 */
using EvdeMex.App.ReversiD.Chat.NPC;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;
using pumpkin.text;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Chat
{
	public class EnemyStampVO
	{
		public EnemyStampVO(JSONNode node)
		{
			// The timing value goes through BattleUtils.ResolveParamAbsolute and is then truncated
			// to int.
			int value = (int)BattleUtils.ResolveParamAbsolute(node["timing"].AsFloat);
			// A missing timing, or a value not defined in NPCActionID, falls back to
			// (NPCActionID)999.
			ActionID = ((!(node["timing"] != null) || !System.Enum.IsDefined(typeof(NPCActionID), value)) ? ((NPCActionID)999) : ((NPCActionID)value));
			StampID = node["stamp_id"].Value;
			// A missing probability gives a weight of 0.
			Weight = ((node["probability"] != null) ? node["probability"].AsFloat : 0f);
		}

		/// <summary>
		/// Newtonsoft.Json calls this constructor when deserializing and matches its parameter
		/// names to JSON property names case-insensitively.
		/// </summary>
		[JsonConstructor]
		public EnemyStampVO(NPCActionID actionID, string stampID, float weight)
		{
			ActionID = actionID;
			StampID = stampID;
			Weight = weight;
		}

		public NPCActionID ActionID { get; private set; }

		public string StampID { get; private set; }

		public float Weight { get; private set; }

		public override string ToString()
		{
			return string.Format("[EnemyStampVO: ActionID={0}, StampID={1}, Weight={2}]", ActionID, StampID, Weight);
		}
	}
}
