/*
 * Holds the weights for drawing an NPC's speech personality, loaded once from each NPCChat static
 * data row's type and appearance_ratio. Three built-in entries are used when that data is missing
 * or empty. GetSpeechCenterType converts each weight to a whole-number percentage, lets
 * MathUtils.GetRandomIndex pick a list position, and returns the personality stored at that
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Chat.NPC
{
	public static class SpeechCenter
	{
        private static List<SpeechCenterValueObject> speechCenterList;

        static SpeechCenter()
        {
			speechCenterList = new List<SpeechCenterValueObject>();

			if(StaticData.Instance.NPCChat != null && StaticData.Instance.NPCChat.Count > 0)
			{
				for(int i = 0; i < StaticData.Instance.NPCChat.Count; i++)
				{
					var valueObject = new SpeechCenterValueObject(
						(SpeechCenterType)System.Enum.Parse(typeof(SpeechCenterType), StaticData.Instance.NPCChat[i]["type"].Value.ToUpperInvariant()),
                        StaticData.Instance.NPCChat[i]["appearance_ratio"].AsFloat
					);

                    // List order matters, because the index drawn later is mapped back through
                    // this list.
                    speechCenterList.Add(valueObject);
				}
			}
			else
			{
				// StaticDataから取れなかった場合のための定義
				speechCenterList.Add(
					new SpeechCenterValueObject(SpeechCenterType.TALKATIVE, 0.20f)
				);
				speechCenterList.Add(
					new SpeechCenterValueObject(SpeechCenterType.NORMAL, 0.35f)
				);

				speechCenterList.Add(
					new SpeechCenterValueObject(SpeechCenterType.RETICENT, 0.45f)
				);
			}
        }

		/// <summary>
		/// SpeechCenter.NPCCharacterTypeを返す
		/// パーセンテージで決定
		/// </summary>
		public static SpeechCenterType GetSpeechCenterType()
		{
			var weights = new int[speechCenterList.Count];
			// This array replaces the one allocated above. The cast truncates, so any ratio below
			// 0.01 becomes weight 0; for example, 0.005 times 100 is 0.5, which becomes 0.
			weights = speechCenterList.Select(x => (int)(x.Rate * 100)).ToArray();

			int select = MathUtils.GetRandomIndex(weights);
			// The index is used directly, so it must fall within speechCenterList; with no rows in
			// the list there is nothing to pick.
			return speechCenterList[select].SpeechCenterType;
		}
	}

	/// <summary>
	/// Pairs a speech personality with its appearance weight, which is a fraction later scaled to a
	/// percentage.
	/// </summary>
	internal class SpeechCenterValueObject
	{
		public SpeechCenterValueObject(SpeechCenterType type, float rate)
		{
			this.SpeechCenterType = type;
			this.Rate = rate;
		}

		public SpeechCenterType SpeechCenterType { get; private set; }
		public float Rate { get; private set; }

		public override string ToString()
		{
			return string.Format("[SpeechCenterValueObject: SpeechCenterType={0}, Rate={1}]",
				this.SpeechCenterType,
				this.Rate);
		}
	}
}
