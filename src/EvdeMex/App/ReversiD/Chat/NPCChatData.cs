/*
 * Defines NPC chat reactions. Each NPCChatAction subclass lists candidate stamp ids with weights
 * and overrides its action id and priority, in some cases its timing, and a condition check that
 * reads the NPC and player chat history and the battle state. ChatActionTypeDataObject pairs a
 * stamp id with a weight, and every weight set here is 1, so no candidate is favoured over
 * another. Timing is overridden by three of the four actions, and only the farewell action sets
 * FluctionTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Services;
using SimpleJSON;
using EvdeMex.App.ReversiD.Chat.NPC;

namespace EvdeMex.App.ReversiD.Chat
{
    /// <summary>
    /// An immutable pair of a stamp id and its weight; both setters are private and used only by
    /// the constructor.
    /// </summary>
    public class ChatActionTypeDataObject
    {
        public ChatActionTypeDataObject(string type, int weight)
        {
            ChatActionType = type; Weight = weight;
        }
        public string ChatActionType { get; private set; }
        public int Weight { get; private set; }
        public override string ToString()
        {
            return string.Format("[NPCChat.ChatActionTypeDataObject: ChatActionType={0}, Weight={1}]", ChatActionType, Weight);
        }
    }

    /// <summary>
    /// メッセージ：cjp0027返事その1
    /// g01	ほほぉー来たね、いらしゃい	
    /// g03	用件言おうか　
    /// </summary>
    public class ID01_Reply2HelloA : NPCChatAction
    {
        public ID01_Reply2HelloA()
        {
            // Two candidate ids with equal weight.
            ChatActionList = new List<ChatActionTypeDataObject>{
                new ChatActionTypeDataObject("g01",1),
                new ChatActionTypeDataObject("g03",1)
            };
        }

        public override NPCActionID ActionID => NPCActionID.ID1;

        public override ChatActionPriority Priority => ChatActionPriority.NORMAL;

        public override ExecuteTiming Timing => ExecuteTiming.NextTurnCount;

        /// <summary>
        /// True when the base check passes, and the NPC history has neither an entry for this
        /// action nor a done greeting (g01, g02 or g03), and the player has sent one of those
        /// greetings. For example, if the player sends g02 and the NPC has not yet greeted, this
        /// reacts.
        /// </summary>
        public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            return base.CheckConditions(npcChat, gameMaster, modelVisitor)
                && !npcChat.NPCChatHistory.Any((NPCChatHistoryDataObject x) => x.NPCAction == this || (x.Done && HasChatActionType(x.ChatActionType, "g01", "g02", "g03")))
                && npcChat.PlayerChatHistory.Any((PlayerChatHistoryDataObject x) => HasChatActionType(x.ChatActionType, "g01", "g02", "g03"));
        }
        public override string ToString()
        {
            return string.Format("{0} Type: Reply2HelloA: ActionID={1}, Priority={2}]", base.ToString(), ActionID, Priority);
        }
    }

    /// <summary>
    /// メッセージ：cjp0028返事その2
    /// g01	ほほぉー来たね、いらしゃい	
    /// g03	用件言おうか　
    /// </summary>
    public class ID02_Reply2HelloB : NPCChatAction
    {
        public ID02_Reply2HelloB()
        {
            ChatActionList = new List<ChatActionTypeDataObject>{
                new ChatActionTypeDataObject("g01",1),
                new ChatActionTypeDataObject("g03",1)
            };
        }

        public override NPCActionID ActionID => NPCActionID.ID2;

        public override ChatActionPriority Priority => ChatActionPriority.NORMAL;

        /// <summary>
        /// Needs turn 1 or 2 and no greeting of any kind in the NPC history, done or not. Timing is
        /// not overridden, so the base class's value applies.
        /// </summary>
        public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            return base.CheckConditions(npcChat, gameMaster, modelVisitor)
                && (gameMaster.TurnCount == 1 || gameMaster.TurnCount == 2)
                && !npcChat.NPCChatHistory.Any((NPCChatHistoryDataObject x) => HasChatActionType(x.ChatActionType, "g01", "g02", "g03"));
        }

        public override string ToString()
        {
            return string.Format("{0} Type: Reply2HelloB: ActionID={1}, Priority={2}]", base.ToString(), ActionID, Priority);
        }
    }

    /// <summary>
    /// メッセージ：cjp0048死期
    ///  n01	ぐぉぉぉー限界だー （ひん死で発言）
    ///  n08	もぉぉぉーダメだー（ひん死で発言）
    ///  o03	くぉぉーもぉぉ死ぬ（ひん死で発言）
    ///  o06	くぉぉーもぉーダメダ（ひん死で発言）
    ///  n06   なめるな　
    /// NPCのライフが20%以下になったとき
    /// </summary>
    public class ID03_HPLessThan20Percent : NPCChatAction
    {
        public ID03_HPLessThan20Percent()
        {
            ChatActionList = new List<ChatActionTypeDataObject>{
                new ChatActionTypeDataObject("n01",1),
                new ChatActionTypeDataObject("n08",1),
                new ChatActionTypeDataObject("o03",1),
                new ChatActionTypeDataObject("o06",1),
                new ChatActionTypeDataObject("n06",1)
            };
        }

        public override NPCActionID ActionID => NPCActionID.ID3;

        public override ChatActionPriority Priority => ChatActionPriority.NORMAL;

        public override ExecuteTiming Timing => ExecuteTiming.NextTurnCount;

        /// <summary>
        /// Fires at most once per history, when the opponent deck's HPPercent is at or below 0.2.
        /// For example, 0.2 qualifies but 0.21 does not.
        /// </summary>
        public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            return base.CheckConditions(npcChat, gameMaster, modelVisitor)
                && !npcChat.NPCChatHistory.Any((NPCChatHistoryDataObject x) => x.NPCAction == this)
                && gameMaster.OpponentsDeck.HPPercent <= 0.2f;
        }

        public override string ToString()
        {
            return string.Format("{0} Type: HPLessThan20Percent: ActionID={1}, Priority={2}]", base.ToString(), ActionID, Priority);
        }
    }

    /// <summary>
    /// メッセージ：cjp0048別れ
    ///  g06	あ、もうこんな時間だ	
    ///  g09	そろそろ行こうかな	
    ///  n06	まだ続きが見たいよー　
    ///  n10	プレイやり直しー
    ///  p04	帰ろかしら　
    /// </summary>
    public class ID04_FarewellLose : NPCChatAction
    {
        public ID04_FarewellLose()
        {
            ChatActionList = new List<ChatActionTypeDataObject>{
                new ChatActionTypeDataObject("g06",1),
                new ChatActionTypeDataObject("g09",1),
                new ChatActionTypeDataObject("n06",1),
                new ChatActionTypeDataObject("n10",1),
                new ChatActionTypeDataObject("p04",1)
            };
            // Sets FluctionTime to (0, 1).
            FluctionTime = new FluctionTime(0, 1);
        }

        public override NPCActionID ActionID => NPCActionID.ID4;

        public override ChatActionPriority Priority => ChatActionPriority.HIGH;

        public override ExecuteTiming Timing => ExecuteTiming.NextTurnCount;

        /// <summary>
        /// The base check is called but its result is not used. The outcome depends only on
        /// UpdateBattleResult, given whether this is the last wave, and then on Battle.IsWin, which
        /// is not read when UpdateBattleResult returns false.
        /// </summary>
        public override bool CheckConditions(IChatProxy npcChat, GameMaster gameMaster, ModelVisitor modelVisitor)
        {
            base.CheckConditions(npcChat, gameMaster, modelVisitor);
            return gameMaster.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(gameMaster.Battle.WaveID)) && gameMaster.Battle.IsWin;
        }

        public override string ToString()
        {
            return string.Format("{0} Type: FarewellLose: ActionID={1}, Priority={2}]", base.ToString(), ActionID, Priority);
        }
    }
}
