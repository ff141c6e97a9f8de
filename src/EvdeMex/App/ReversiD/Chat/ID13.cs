/*
 * Defines a normal-priority chat action, due one turn after its check passes, that picks one of
 * four chat types at equal weight. It fires once the player history holds an o05, o06 or o07
 * entry, and only while no NPC history entry refers to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
	/// <summary>
	/// ID13_
    /// 該当条件：共通 発言タイミング：約1ターン後
    /// </summary>
    public class ID13 : NPCChatAction
	{
		public ID13()
		{
           	this.ChatActionList = new List<ChatActionTypeDataObject>
			{
                new ChatActionTypeDataObject("o05", 1),
                new ChatActionTypeDataObject("p05", 1),
				new ChatActionTypeDataObject("o03", 1),
				new ChatActionTypeDataObject("n01", 1)
			};
		}

		/// <seealso cref="INPCAction#ActionId"/>
		public override NPCActionID ActionID
		{
			// Speak and the stamp matching both key on this value, so this action uses the
			// reaction rate and stamp override stored for ID3.
			get { return NPCActionID.ID3; }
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
			bool result =
				base.CheckConditions(npcChat, gameMaster, modelVisitor) &&
				!npcChat.NPCChatHistory.Any(x => x.NPCAction == this) &&
				npcChat.PlayerChatHistory.Any(x => HasChatActionType(x.ChatActionType, "o05", "o06", "o07"));
			return result;
		}
	}
}
