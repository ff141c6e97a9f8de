/*
 * Provides a chat proxy that does nothing by default. It starts with empty player history, NPC
 * history and action pool lists, FindAction returns null, and the record and update methods are
 * empty. Subclasses override these. Dispose clears the shared static instance, so
 * NPCChatProxy.Instance builds a fresh EmptyChatProxy on its next read.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Chat
{
    public class BaseChatProxy : IChatProxy
    {
		/// <summary>
		/// Shared by every subclass; NPCChatProxy.Initialize and Instance assign it, so only one
		/// proxy is current at a time.
		/// </summary>
		protected static IChatProxy _instance = null;

		public BaseChatProxy()
		{
			PlayerChatHistory = new List<PlayerChatHistoryDataObject>();
			NPCChatHistory = new List<NPCChatHistoryDataObject>();
			ActionPool = new List<NPCActionValueObject>();
		}

		public virtual List<PlayerChatHistoryDataObject> PlayerChatHistory
		{
			get;
			protected set;
        }

		public virtual List<NPCChatHistoryDataObject> NPCChatHistory
		{
			get;
			protected set;
        }

		public virtual List<NPCActionValueObject> ActionPool
        {
            get;
			protected set;
        }

        /// <summary>
        /// バトル終了時の破棄処理
        /// </summary>
		public void Dispose()
		{
			// Only the static reference is cleared; this object's lists keep their entries.
			_instance = null;
		}

		public virtual void SetPlayerChatHistory(string actionType)
		{
		}

        /// <summary>
        /// NPCの発言を求める
        /// </summary>
		public virtual NPCChatHistoryDataObject FindAction(GameMaster gameMaster)
		{
			return null;
		}

        /// <summary>
        /// NPCActionPoolを更新する
        /// </summary>
		public virtual void CheckCondition(GameMaster gameMaster, ModelVisitor modelVisitor = null)
		{
        }
    }
}
