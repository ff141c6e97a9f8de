/*
 * Implements IBattleChat by passing each condition check straight to the NPCChatProxy singleton.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Chat
{
	public class StandardBattleChat : IBattleChat
	{
		public void CheckCondition(GameMaster gameMaster, ModelVisitor modelVisitor)
		{
			NPCChatProxy.Instance.CheckCondition(gameMaster, modelVisitor);
		}
	}
}
