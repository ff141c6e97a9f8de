/*
 * Records NPC chat in two forms. A history entry fixes the chat type drawn for an action at a game
 * turn and notes whether it was spoken. A value object queues an action for the turn it is meant
 * to play.
 */
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
    /// ChatActionの情報を時系列で保存するクラス
    /// </summary>
    public class NPCChatHistoryDataObject
    {
		public NPCChatHistoryDataObject(int turnCount, INPCAction action)
		{
			this.TurnCount = turnCount;
			this.NPCAction = action;

			// The chat type is drawn once, at construction, so later stamp updates or draws leave
			// an existing entry unchanged; a null action throws here.
			this.ChatActionType = NPCAction.ChatAction();
			// Set to true by NPCChatProxy.FindAction only when the NPC agrees to speak.
			Done = false;
		}

		public int TurnCount { get; private set; }
		public INPCAction NPCAction { get; private set; }
		public string ChatActionType { get; private set; }
		public bool Done { get; set; }

		public override string ToString()
		{
			return string.Format("[NPCChatHistoryDataObject: TurnCount={0}, NPCAction={1}, ChatActionType={2}, " +
			                     "Done={3}]", TurnCount, NPCAction, ChatActionType, Done);
		}
    }

	/// <summary>
	/// Queue entry for the action pool: FindActionByPriority matches TargetTurnCount exactly
	/// against the current turn.
	/// </summary>
	public class NPCActionValueObject
	{
		public NPCActionValueObject(INPCAction action, int turnCount)
		{
			this.NPCAction = action;
			this.TargetTurnCount = turnCount;
		}

		public INPCAction NPCAction { get; private set; }
		public int TargetTurnCount { get; private set; }

		public override string ToString()
		{
			return string.Format("[NPCActionValueObject: NPCAction={0}, TargetTurnCount={1}]", NPCAction, TargetTurnCount);
		}
	}
}
