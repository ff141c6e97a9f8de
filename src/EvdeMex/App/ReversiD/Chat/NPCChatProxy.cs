/*
 * Drives NPC chat for a battle. Initialize stores either this proxy or an empty one as the shared
 * instance. Construction draws an NPC personality and applies the wave's enemy stamps to the
 * action list and the reaction rates. CheckCondition queues every action whose check passes,
 * targeting the current or next turn according to its timing. FindAction takes the
 * highest-priority action queued for the current turn, records it in NPC history, and returns it
 * only if the NPC decides to speak. Player stamps are logged separately for the reply actions to
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Chat.NPC;
using EvdeMex.App.ReversiD.Common.Models;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Chat
{
    public class NPCChatProxy : BaseChatProxy
    {
        #region "//メンバー"
        /// <summary>
        /// Set in the constructor before the stamp update reads it.
        /// </summary>
        NPC.NPCClass nPC;

        // スコアを除いたActionのメインリスト（生成順にListに入れていく）
		private List<INPCAction> ActionList = new List<INPCAction>()
		{
            new ID01_Reply2HelloA(),
			new ID03_HPLessThan20Percent(),
			new ID04_FarewellLose(),
			new ID05_FarewellWin(),
			new ID06_PlayerComboSkillDamage(),
			new ID07_NPCComboSkillDamage(),
			new ID08_Reply2O02(),
			new ID10_ReversalCount(),
			new ID11_MyTurn(),
			new ID13(),
		};
        #endregion

        #region "//CONSTRUCTOR"
        public NPCChatProxy(GameMaster gameMaster)
		{
            // 介錯のＮＰＣの情報を作る
            this.nPC = (NPC.NPCClass)NPC.NPCClass.ChoiceNPC();
			// プレイヤーが置いたスタンプの情報で、介錯の情報を更新する
			try
			{
				// Any exception while fetching or applying stamps is swallowed. Default actions
				// and rates then stay in place, though actions updated before the failure keep
				// their changes.
				var enemyStampList =
				BattleEnvironment.Instance.GetEnvByWaveId(gameMaster.Battle.WaveID).EnemyStampList;

				// Without a stamp list the default chat types and reaction rates are kept.
				if (enemyStampList == null)
				{
					return;
				}
				this.Update(enemyStampList);
			}
			catch (Exception) {}
		}
        #endregion

        #region "//PROPERTIES"
        /// <summary>
        /// インスタンスを返す
        /// </summary>
        public static IChatProxy Instance
        {
            get
            {
                // Before Initialize, or after Dispose, callers get an EmptyChatProxy that is
                // stored as the instance, so later calls return that same object until Initialize
                // replaces it.
                if (_instance == null)
                {
                    _instance = new EmptyChatProxy();
                }

                return _instance;
            }
        }
        #endregion

        #region "//METHODS"

        /// <summary>
        /// Overwrites whatever instance is stored, so the histories and pool of any earlier proxy
        /// are no longer reachable through Instance.
        /// </summary>
        public static IChatProxy Initialize(bool isNPCChatEnable, GameMaster gameMaster)
        {
            if (isNPCChatEnable)
            {
				_instance = new NPCChatProxy(gameMaster);
            }
            else {
				_instance = new EmptyChatProxy();
            }

            return _instance;
        }

		/// <summary>
		/// The two updates are independent; both read the same stamp list.
		/// </summary>
		private void Update(List<EnemyStampVO> enemyStampList)
		{
			// 諸侍が持つスタンプの情報をINPCActionで更新する
			this.UpdateActionList(enemyStampList);
			// 諸侍が持つスタンプの情報をReactionRateValueObjectで更新する
			this.UpdateReactionRateList(enemyStampList);
		}

		private void UpdateActionList(List<EnemyStampVO> enemyStampList)
		{
			this.ActionList.ForEach((action) =>
			{
				// Find returns null when no stamp matches, which the action treats as no change;
				// if several stamps share an ID, only the first is applied here.
				action.UpdateActionList(enemyStampList.Find(enemyStamp => enemyStamp.ActionID == action.ActionID));
			});
		}

		private void UpdateReactionRateList(List<EnemyStampVO> enemyStampList)
		{
			this.nPC.UpdateReactionRateList(enemyStampList);
		}

        /// <summary>
		/// プレイヤーの発言を記録する
		/// </summary>
		public override void SetPlayerChatHistory(string actionType)
		{
			// The entry's TurnCount receives its position in the history (0, 1, 2 and so on), not
			// the game turn.
			PlayerChatHistory.Add(new PlayerChatHistoryDataObject(PlayerChatHistory.Count, actionType));
		}

		/// <summary>
		/// NPCのActionPoolをアップデートする
		/// ModelVisitorのProcessで使われる
		/// </summary>
		public override void CheckCondition(GameMaster gameMaster, ModelVisitor modelVisitor = null)
		{
			// Every passing action is appended, so an action can be queued again on each call
			// until its own history test stops it; nothing here removes pool entries.
			this.ActionList.ForEach(x =>
			{
				if (x.CheckConditions(this, gameMaster, modelVisitor))
				{
					// Example: at TurnCount 7, an action with Immidiately timing targets turn 7
					// and one with NextTurnCount timing targets turn 8.
					int tc = (x.Timing == ExecuteTiming.Immidiately) ? gameMaster.TurnCount : gameMaster.TurnCount + 1;
					var npcAction = new NPCActionValueObject(x, tc);
					this.ActionPool.Add(npcAction);
				}
			});
		}

		/// <summary>
		/// NPCのActionPoolをアクションのプライオリティ及びターン数で取ってくる。
		/// </summary>
		public override NPCChatHistoryDataObject FindAction(GameMaster gameMaster)
		{
			var npcAction = FindActionByPriority(gameMaster.TurnCount);

			if (npcAction != null)
			{
				// History is written before Speak, so a declined action still counts as used for
				// the once-only checks, with Done left false.
				var history = new NPCChatHistoryDataObject(gameMaster.TurnCount, npcAction.NPCAction);
				NPCChatHistory.Add(history);
				if (nPC.Speak(npcAction.NPCAction.ActionID))
				{
					history.Done = true;
					return history;
				}
			}

			// Null covers both cases: nothing is due this turn, or the NPC chose to stay silent.
			return null;
		}

		/// <summary>
		/// 優先度順にNPCActionPoolから再生するセリフを選択する
		/// </summary>
		private NPCActionValueObject FindActionByPriority(int targetTurnCount, ChatActionPriority priority = ChatActionPriority.HIGH)
		{
			// LastOrDefault prefers the most recently queued match, so among repeats the newest
			// wins. Only entries targeting exactly this turn qualify, and entries for earlier
			// turns are never picked.
			var npcAction = ActionPool.LastOrDefault(
				x => x.TargetTurnCount == targetTurnCount
					&& x.NPCAction.Priority == priority);

			if(npcAction == null)
			{
				// On a miss, the search retries at the next integer priority value. It stops and
				// returns null at the first value that ChatActionPriority does not define, which
				// bounds the recursion.
				int i = (int)priority + 1;
				if (Enum.IsDefined(typeof(ChatActionPriority), i))
				{
					return FindActionByPriority(targetTurnCount, (ChatActionPriority)Enum.ToObject(typeof(ChatActionPriority), i));
                }
				return null;
			}

			return npcAction;
		}
        #endregion
    }
}
