/*
 * Builds once per process a table of per-action reaction rates for each speech personality. Each
 * NPCChat static data row supplies a type and a comma-separated invocation_rate; built-in arrays
 * are used when that data is missing or empty. GetReactionRate turns one personality's array into
 * a list with one entry per NPCActionID value.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Chat.NPC
{
	public static class ReactionRate
	{
		/// <summary>
		/// Key：キャラクタの性格（とても喋る。普通。ほとんど喋らない）
		/// Value：float[]それぞれのNPCActionに対する反応率（１は100％を示す）
		/// </summary>
		private static Dictionary<SpeechCenterType, float[]> reactionRateDic;

        static ReactionRate()
        {
			reactionRateDic = new Dictionary<SpeechCenterType, float[]>();

			if(StaticData.Instance.NPCChat != null && StaticData.Instance.NPCChat.Count > 0)
			{
				for(int i = 0; i < StaticData.Instance.NPCChat.Count; i++)
				{
					// Type names are upper-cased before Enum.Parse, so "talkative" matches
					// TALKATIVE. Rates are parsed with the invariant culture, so "0.25" reads the
					// same in any locale. A repeated type overwrites the earlier row, and an
					// unknown type or an unparsable rate throws out of the static constructor.
					reactionRateDic[(SpeechCenterType)(System.Enum.Parse(typeof(SpeechCenterType), StaticData.Instance.NPCChat[i]["type"].Value.ToUpperInvariant()))]
						= StaticData.Instance.NPCChat[i]["invocation_rate"].Value.Split(',').Select(rate => float.Parse(rate, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				}
			}
			else
			{
				// StaticDataから取れなかった場合のための定義
				reactionRateDic = new Dictionary<SpeechCenterType, float[]>()
				{
					{ SpeechCenterType.TALKATIVE, new float[] { 1.00f, 0.50f, 0.40f, 0.20f, 0.20f, 0.10f, 0.10f, 0.30f, 0.00f, 0.20f, 0.05f, 0.00f } },
					{ SpeechCenterType.NORMAL, new float[] { 0.25f, 0.20f, 0.10f, 0.05f, 0.05f, 0.05f, 0.05f, 0.15f, 0.00f, 0.10f, 0.02f } },
					{ SpeechCenterType.RETICENT, new float[] { 0.05f, 0.00f, 0.00f, 0.02f, 0.02f, 0.00f, 0.00f, 0.03f, 0.00f, 0.00f, 0.00f } }
				};
			}
		}

		public static List<ReactionRateValueObject> GetReactionRate(SpeechCenterType type)
		{
            var list = new List<ReactionRateValueObject>();
			// An unknown personality yields an empty list, not a list of zero rates.
			if (!reactionRateDic.ContainsKey(type))
			{
				return list;
			}

			foreach(var v in System.Enum.GetValues(typeof(NPCActionID)))
			{
				int id = (int)v;
				try
				{
					// The array index is the enum value minus one, so an action with value 5 reads
					// element 4. A value past the array's end, or below 1, makes GetValue throw;
					// that is caught below and recorded as rate 0, so a shorter array leaves its
					// trailing IDs silent.
					list.Add(new ReactionRateValueObject(
						(NPCActionID)v, (float)reactionRateDic[type].GetValue(id - 1)
					));
				}
				catch
				{
					list.Add(new ReactionRateValueObject(
						(NPCActionID)v, 0.00f
					));
				}
			}

            return list;
        }
    }
}
