/*
 * Defines a high-priority NPC chat action, due one turn after its check passes, that chooses
 * between two chat types at equal weight. Its check asks GameMaster to update the battle result,
 * passing whether the current wave is the last one, and then requires the battle to be flagged as
 * lost.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
	/// <summary>
	/// ID05_勝者挨拶
	/// 該当条件：介錯側 発言タイミング：約1ターン後
	/// </summary>
	public class ID05_FarewellWin : NPCChatAction
	{
		public ID05_FarewellWin()
		{
			this.ChatActionList = new List<ChatActionTypeDataObject>
			{
                new ChatActionTypeDataObject("g06", 1),
                new ChatActionTypeDataObject("g09", 1)
			};
			// Replaces the base 0.7–1.5 second wait with 0.0–1.0 seconds.
			this.FluctionTime = new FluctionTime(0.0f, 1.0f);
		}

		/// <seealso cref="INPCAction#ActionId"/>
		public override NPCActionID ActionID
		{
			get { return NPCActionID.ID5; }
		}

		/// <seealso cref="INPCAction#Priority"/>
		public override ChatActionPriority Priority
		{
			get { return ChatActionPriority.HIGH; }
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

			// UpdateBattleResult runs on every check, before IsLose is read; because &&
			// short-circuits, IsLose is consulted only when that call returns true.
			var result = gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(gameMaster.Battle.WaveID)) && gameMaster.Battle.IsLose;
			return result;
		}

		public override string ToString()
		{
			return string.Format("{0} Type: FarewellWin: ActionID={1}, Priority={2}]",
				base.ToString(), this.ActionID, this.Priority);
		}
	}
}
