/*
 * One NPC chat action: its id, priority, waiting time and timing, a condition check against the
 * chat proxy and game state, and the chat text it returns.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    public interface INPCAction
    {
        NPCActionID ActionID { get; }
        ChatActionPriority Priority { get; }
        float WaitingTime { get; }
        string ChatAction();
        bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor);
        ExecuteTiming Timing { get; }
        void UpdateActionList(EnemyStampVO stampVO = null);
    }
}
