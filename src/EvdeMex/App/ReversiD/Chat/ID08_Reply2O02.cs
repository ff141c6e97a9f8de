/*
 * Defines a normal-priority chat action, due one turn after its check passes, that picks one of
 * four chat types with a 0–1 second wait. It fires once the player history holds an o02 or o07
 * entry, but only while no NPC history entry refers to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
	/// ID08_返事-yes
	/// 該当条件：共通 発言タイミング：約1ターン後
	/// </summary>
    public class ID08_Reply2O02 : NPCChatAction
    {
        public ID08_Reply2O02()
        {
            this.ChatActionList = new List<ChatActionTypeDataObject>
            {
                new ChatActionTypeDataObject("o06", 1),
                new ChatActionTypeDataObject("n01", 1),
                new ChatActionTypeDataObject("n03", 1),
                new ChatActionTypeDataObject("n06", 1)
            };
			// Shorter than the base 0.7–1.5 second range.
			this.FluctionTime = new FluctionTime(0.0f, 1.0f);
		}

        /// <seealso cref="INPCAction#ActionId"/>
        public override NPCActionID ActionID
        {
            get { return NPCActionID.ID8; }
        }

        /// <seealso cref="INPCAction#Priority"/>
        public override ChatActionPriority Priority
        {
            get { return ChatActionPriority.NORMAL; }
        }

        /// <seealso cref="INPCAction#Timing"/>s
        public override ExecuteTiming Timing
        {
            get { return ExecuteTiming.NextTurnCount; }
        }

        /// <seealso cref="INPCAction#CheckConditions"/>
		public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
		{
            // The NPC history test compares by reference, so it depends on the proxy reusing one
            // instance per action. FindAction adds a history entry before the NPC decides whether
            // to speak, so a single selection ends this action even if it stays silent. Until
            // then, every check that passes queues it again. Chat type matching ignores case.
            bool result =
				base.CheckConditions(npcChat, gameMaster, modelVisitor) &&
				!npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
				npcChat.PlayerChatHistory.Any(x => HasChatActionType(x.ChatActionType, "o02", "o07"));
			return result;
        }

		public override string ToString()
		{
			return string.Format("{0} Type: Reply2O02: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
