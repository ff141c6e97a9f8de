/*
 * Defines a normal-priority chat action, due the turn after its check passes, that picks one of
 * three chat types at equal weight. It fires when the ModelVisitor reports at least one invoked
 * combo location during the player's turn. A missing visitor or combo list makes it return false.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
	/// ID07_NPCコンボスキルダメージ
	/// 該当条件：防御側 発言タイミング：約1ターン後
	/// </summary>
    public class ID07_NPCComboSkillDamage : NPCChatAction
    {
        public ID07_NPCComboSkillDamage()
        {
            this.ChatActionList = new List<ChatActionTypeDataObject>
            {
                new ChatActionTypeDataObject("n03", 1),
                new ChatActionTypeDataObject("n09", 1),
                new ChatActionTypeDataObject("o03", 1)
            };
        }

        /// <seealso cref="INPCAction#ActionId"/>
        public override NPCActionID ActionID
        {
            get { return NPCActionID.ID7; }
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
			base.CheckConditions(npcChat, gameMaster, modelVisitor);

			// Null checks come first so the Count read below cannot throw.
			if (modelVisitor == null || modelVisitor.InvokedComboLoc == null) return false;

			// Uses the same combo test as ID06_PlayerComboSkillDamage but with IsPlayersTurn true,
			// so with a shared turn state at most one of the two fires per check.
			var result = gameMaster.IsPlayersTurn && modelVisitor.InvokedComboLoc.Count > 0;
			return result;
		}

		public override string ToString()
		{
			return string.Format("{0} Type: PlayerComboSkillDamage: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
