/*
 * Adds nothing to its base, so every call is a no-op; serves when NPC chat is off.
 */
namespace EvdeMex.App.ReversiD.Chat
{
    public class EmptyChatProxy : BaseChatProxy
    {
        public EmptyChatProxy() { }
    }
}
