/*
 * Defines a low-priority chat action that picks one of five chat types at equal weight. Its
 * immediate timing makes it due on the same turn its check passes. It fires once the game turn
 * count passes a threshold, and only while no NPC history entry already refers to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
	/// ID11_ターン数
	/// 該当条件：共通 発言タイミング：即時
	/// </summary>
	public class ID11_MyTurn : NPCChatAction
	{
	    /// <summary>
	    /// The test is exclusive, so the action becomes eligible from TurnCount 4 onward.
	    /// </summary>
	    private readonly int TARGET_TURNCOUNT = 3;

		public ID11_MyTurn()
		{
            this.ChatActionList = new List<ChatActionTypeDataObject>
			{
                new ChatActionTypeDataObject("o03", 1),
                new ChatActionTypeDataObject("o05", 1),
                new ChatActionTypeDataObject("o06", 1),
                new ChatActionTypeDataObject("n01", 1),
                new ChatActionTypeDataObject("n07", 1)
            };
		}

		/// <seealso cref="INPCAction#ActionId"/>
		public override NPCActionID ActionID
		{
			get { return NPCActionID.ID11; }
		}

		/// <seealso cref="INPCAction#Priority"/>
		public override ChatActionPriority Priority
		{
			get { return ChatActionPriority.LOW; }
		}

		/// <seealso cref="INPCAction#Timing"/>s
		public override ExecuteTiming Timing
		{
		    // With this timing, NPCChatProxy.CheckCondition targets the current turn instead of
		    // the next, so a FindAction call in the same turn can pick the action.
		    get { return ExecuteTiming.Immidiately; }
        }

		/// <seealso cref="INPCAction#CheckConditions"/>
		public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
		{
		    // Being LOW, the action is returned only when the priority search in
		    // FindActionByPriority reaches LOW without finding a queued match at an earlier level
		    // for the same turn.
		    bool result =
		        base.CheckConditions(npcChat, gameMaster, modelVisitor) &&
		        !npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
		        gameMaster.TurnCount > TARGET_TURNCOUNT;
		    return result;
		}

        public override string ToString()
		{
			return string.Format("{0} Type: MyTurn: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
