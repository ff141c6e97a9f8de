/*
 * Defines a normal-priority chat action, due one turn after its check passes, that picks one of
 * three chat types at equal weight. It fires when the GameMaster's reversal count exceeds a
 * threshold. It also needs a ModelVisitor to be present, and it stops firing once an NPC history
 * entry refers to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
	/// ID10_反転数
	/// 該当条件：攻撃側 発言タイミング：約1ターン後
	/// </summary>
	public class ID10_ReversalCount : NPCChatAction
	{
	    /// <summary>
	    /// The test below is exclusive, so SimpleCount must reach 5 before the action fires; a
	    /// count of 4 is not enough.
	    /// </summary>
	    private readonly int TARGET_COUNT = 4;

		public ID10_ReversalCount()
		{
			this.ChatActionList = new List<ChatActionTypeDataObject>
			{
                new ChatActionTypeDataObject("p01", 1),
                new ChatActionTypeDataObject("p05", 1),
                new ChatActionTypeDataObject("p06", 1)
            };
		}

		/// <seealso cref="INPCAction#ActionId"/>
		public override NPCActionID ActionID
		{
			get { return NPCActionID.ID10; }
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
		    // Without a ModelVisitor this action never fires, even though the count itself is read
		    // from GameMaster.
		    if (modelVisitor == null)
		    {
		        return false;
		    }

            bool result =
		        base.CheckConditions(npcChat, gameMaster, modelVisitor) &&
		        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
		        gameMaster.ReversalCountModel.SimpleCount > TARGET_COUNT;
		    return result;
		}

        public override string ToString()
		{
			return string.Format("{0} Type: ReversalCount: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
