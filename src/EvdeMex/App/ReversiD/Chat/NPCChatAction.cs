/*
 * Supplies the behaviour shared by NPC chat actions: each keeps a weighted list of chat types, a
 * wait range, a priority, a timing and a condition check. NPCChatProxy calls UpdateActionList at
 * setup so a stamp can replace the list. It calls CheckConditions to queue an action, and
 * NPCChatHistoryDataObject calls ChatAction to pick a chat type by weight. By default the check
 * passes, timing is immediate, and the wait falls between 0.7 and 1.5 seconds.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Chat.NPC;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Chat
{
	public abstract class NPCChatAction : INPCAction
	{
        public abstract NPCActionID ActionID { get; }

        public abstract ChatActionPriority Priority { get; }

        public NPCChatAction()
        {
		    // Subclass constructors run after this one and may replace both values.
		    this.ChatActionList = new List<ChatActionTypeDataObject>();
		    this.FluctionTime = new FluctionTime(0.7f, 1.5f);
		}

        /// <summary>
        /// ChatActionTypeの確認
        /// </summary>
        protected bool HasChatActionType(string a, params string[] arr)
        {
            // Equality ignores case under the current culture; with no candidates, or a null value
            // for a, the result is false.
            return arr.Any(str => str.Equals(a, System.StringComparison.CurrentCultureIgnoreCase));
        }

		/// <summary>
        /// 複数回所持可能かどうか
        /// </summary>
		protected virtual bool IsMultiple
		{
			get { return false; }
		}

		/// <summary>
		/// セリフ時間調整用
		/// </summary>
		protected virtual FluctionTime FluctionTime
		{
			get;
			set;
		}

        /// <summary>
        /// セリフが終わってから次にセリフを言いだすまでの間隔
        /// </summary>
		public virtual float WaitingTime
		{ 
			// Unity's float Random.Range includes both bounds, and each read draws a new value, so
			// two reads can differ.
			get { return UnityEngine.Random.Range(FluctionTime.Min, FluctionTime.Max); }
		}

		/// <summary>
		/// 持っているChatActionTypeのリスト
		/// </summary>
		public virtual List<ChatActionTypeDataObject> ChatActionList
		{
			get;
			protected set;
		}

        /// <seealso cref="INPCAction#CheckConditions"/>
		public virtual bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
		{
			// Subclasses call this and either ignore its result or combine it with &&, so its true
			// result never blocks them.
			return true;
		}

        public virtual ExecuteTiming Timing
        {
            get { return ExecuteTiming.Immidiately;}
        }

        /// <seealso cref="INPCAction#ChatAction"/>
		public virtual string ChatAction()
		{
			// The picked index goes straight into ChatActionList, so the weights must stay aligned
			// position by position with the list.
			int[] weights = ChatActionList.Select(x => x.Weight).ToArray();
			int select = MathUtils.GetRandomIndex(weights);

			return ChatActionList[select].ChatActionType;
		}

		/// <seealso cref="INPCAction#UpdateActionList"/>
		public virtual void UpdateActionList(EnemyStampVO stampVO = null)
		{
			// Only a stamp carrying this action's own ID applies; a null stamp or one for another
			// action leaves the current list alone.
			if (stampVO == null || this.ActionID != stampVO.ActionID)
			{
				return;
			}

			// The whole list is replaced by the stamp's single StampID at weight 1, so ChatAction
			// then always returns that stamp.
			ChatActionList.Clear();
			ChatActionList.Add(new ChatActionTypeDataObject(stampVO.StampID, 1));
		}

		public override string ToString()
		{
			return string.Format("[NPCChat.CheckConditions]: ");
		}
	}

	/// <summary>
	/// Bounds passed to Random.Range for WaitingTime.
	/// </summary>
	public class FluctionTime
	{
		public FluctionTime(float min, float max)
		{
			this.Min = min;
			this.Max = max;
		}

		public float Min { get; private set; }
		public float Max { get; private set; }
	}
}
