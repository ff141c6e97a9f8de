/*
 * Stores one player stamp tap as its chat type and a turn number; the reply actions scan these
 * entries for particular chat types.
 */
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
    /// PlayerがタップしたStampの情報を時系列で保存するクラス
    /// </summary>
    public class PlayerChatHistoryDataObject
    {

		public PlayerChatHistoryDataObject(int turnCount, string chatActionType)
		{
			// NPCChatProxy passes the entry's position in the history here, not the game turn.
			this.TurnCount = turnCount;
			this.ChatActionType = chatActionType;
		}

		public int TurnCount { get; private set; }
		public string ChatActionType { get; private set; }

		public override string ToString()
		{
			return string.Format("[PlayerChatHistoryDataObject: TurnCount={0}, ChatActionType={1}]", this.TurnCount, this.ChatActionType);
		}
	}
}
