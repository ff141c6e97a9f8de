/*
 * Decides whether the NPC actually speaks. On construction it draws a speech personality through
 * SpeechCenter and loads that personality's per-action reaction rates from ReactionRate. Speak
 * looks up the rate for an action ID and passes it to MathUtils.GetBoolWithWeight for the yes/no
 * answer. Enemy stamp data can later overwrite individual rates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Chat.NPC;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Chat.NPC
{
    /// <summary>
	/// NPCが発言する事
	/// </summary>
	public class NPCClass : INPC
	{
		/// <summary>
		/// Empty when the drawn personality has no rate table, and then Speak always returns false.
		/// </summary>
		private List<ReactionRateValueObject> ReactionRateList;

        public NPCClass()
		{
            // The personality must be drawn first, because the rate list is chosen by it.
            Type = SpeechCenter.GetSpeechCenterType();
			ReactionRateList = ReactionRate.GetReactionRate(Type);
		}

        // キャラクター性
        public SpeechCenterType Type
        {
            get;
            private set;
        }

        public static INPC ChoiceNPC()
        {
            return new NPC.NPCClass();
        }

        public bool Speak(NPCActionID id)
        {
            ReactionRateValueObject valueObject =
                ReactionRateList.Find(x => x.NPCActionID == id);

			// An action ID with no entry in the list never speaks.
			if (valueObject == null)
			{
				return false;
			}

            bool result = MathUtils.GetBoolWithWeight(valueObject.Rate);
			return result;
        }

		/// <summary>
		/// プレイヤーが置いたスタンプの情報でReactionRateValueObjectを更新する
		/// </summary>
		/// <param name="enemyStampList">諸侍が持つスタンプの情報</param>
		public void UpdateReactionRateList(List<EnemyStampVO> enemyStampList)
		{
			// Stamps whose action ID has no rate entry are skipped; if several stamps share an ID,
			// the last one's weight is the one kept.
			enemyStampList.ForEach(x =>
			{
				var target =
					ReactionRateList.FirstOrDefault(y => x.ActionID == y.NPCActionID);

				target?.UpdateRate(x.Weight);
			});
		}
	}

	public class ReactionRateValueObject
	{
		public ReactionRateValueObject(NPCActionID npcActionId, float rate)
		{
			this.NPCActionID = npcActionId;
			this.Rate = rate;
		}

		public NPCActionID NPCActionID { get; private set; }
		public float Rate { get; private set; }

		/// <summary>
		/// Rateを変更する
		/// </summary>
		public void UpdateRate(float newRate)
		{
			// Overwrites the rate instead of scaling it, so the stamp weight becomes the new rate
			// as it stands.
			this.Rate = newRate;
		}

		public override string ToString()
		{
			return string.Format("[NPCChat.ReactionRateValueObject: NPCActionID:{0}, Rate:{1}]",
				this.NPCActionID, this.Rate);
		}
	}
}
