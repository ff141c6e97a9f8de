/*
 * NPC chat controller contract. It holds player and NPC chat histories and an action pool.
 * SetPlayerChatHistory records a player action type. CheckCondition evaluates the game state,
 * optionally through a ModelVisitor. FindAction returns an NPC history entry for the current game.
 */
using System.Collections.Generic;

using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    public interface IChatProxy
    {
        List<PlayerChatHistoryDataObject> PlayerChatHistory { get; }
        List<NPCChatHistoryDataObject> NPCChatHistory { get; }
        List<NPCActionValueObject> ActionPool { get; }
        void SetPlayerChatHistory(string actionType);
        void CheckCondition(GameMaster gameMaster,ModelVisitor modelVisitor = null);
        NPCChatHistoryDataObject FindAction(GameMaster gameMaster);
        void Dispose();
    }
}
