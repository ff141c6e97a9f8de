/*
 * Defines a normal-priority chat action, due the turn after its check passes, that picks one of
 * three chat types at equal weight using the base 0.7–1.5 second wait. It fires when the
 * ModelVisitor reports at least one invoked combo location while it is not the player's turn. With
 * no visitor or no combo list it never fires.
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
	/// ID06_プレイヤーコンボスキルダメージ
	/// 該当条件：攻撃側 発言タイミング：約1ターン後
	/// </summary>
	public class ID06_PlayerComboSkillDamage : NPCChatAction
	{
		public ID06_PlayerComboSkillDamage()
		{
			this.ChatActionList = new List<ChatActionTypeDataObject>
			{
                new ChatActionTypeDataObject("p01", 1),
                new ChatActionTypeDataObject("p02", 1),
                new ChatActionTypeDataObject("p03", 1)
            };
		}

		/// <seealso cref="INPCAction#ActionId"/>
		public override NPCActionID ActionID
		{
			get { return NPCActionID.ID6; }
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

			// Guards the Count read below; the visitor can be null because
			// NPCChatProxy.CheckCondition defaults it to null.
			if(modelVisitor == null || modelVisitor.InvokedComboLoc == null) return false;

			// An empty combo list gives false even on the opponent's turn.
			var result = !gameMaster.IsPlayersTurn && modelVisitor.InvokedComboLoc.Count > 0;
			return result;
		}

		public override string ToString()
		{
			return string.Format("{0} Type: NPCComboSkillDamage: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
