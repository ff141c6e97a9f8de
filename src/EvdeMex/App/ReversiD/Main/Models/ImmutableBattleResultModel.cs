/*
 * Parses a battle result response once in the constructor. There are two shapes. When a to_time
 * value is present, the response is a penalty and only Penalty is built. Otherwise the full result
 * is built: before/after player stats, an experience table, class-match rewards, campaign data,
 * raw mode-specific sub-nodes, tower data, a ticket count and end-screen messages. RowData,
 * IsEmpty and DistRewards are set in both cases. The Aquired_* getters derive gains as After minus
 * Before, giving 0 when the data is missing.
 */
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// A plain data holder whose public fields are filled by the object initializer in
    /// ImmutableBattleResultModel.Parse, with no validation.
    /// </summary>
    public class Penalty
    {
        public string _battleNo;
        public string _pvpType;
        public string _status;
        /// <summary>
        /// Taken from the to_time key, the same key whose presence selects the penalty branch.
        /// </summary>
        public double _endTime;

        public Penalty()
        {

        }
        public override string ToString()
        {
            // Writes the four fields one per line.
            return string.Format("battleNo:{0}\npvpType:{1}\nstatus:{2}\nendtime:{3}", this._battleNo, this._pvpType, this._status, this._endTime);
        }
    }
    
    /// <summary>
    /// バトル結果モデル
    /// </summary>
    public class ImmutableBattleResultModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImmutableBattleResultModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// 初回報酬
        /// </summary>
        /// <remarks>
        /// ImmutableBattleProgressModelで取得できなくなった
        /// </remarks>
        public ImmutableBattleRewardTotalModel FirstPlayReward { get; private set; }
        /// <summary>
        /// Built from the whole node on both branches, so the gold, VC and event coin gains can
        /// also be read from penalty responses.
        /// </summary>
        public ImmutableDistRewardsModel DistRewards { get; private set; }
        /// <summary>
        /// Gain equals After minus Before. For example, Before 1200 and After 1500 give 300. The
        /// result is 0 when DistRewards or its Gold entry is null.
        /// </summary>
        public long Aquired_Gold { get { return this.DistRewards == null || this.DistRewards.Gold == null ? 0 : DistRewards.Gold.After - DistRewards.Gold.Before; } }
        public long Aquired_VC { get { return this.DistRewards == null || this.DistRewards.VC == null ? 0 : DistRewards.VC.After - DistRewards.VC.Before; } }
        /// <summary>
        /// Exp is set only on the non-penalty branch, so a penalty result gives 0. The long
        /// difference is cast to int; for example, 4500 - 4000 gives 500.
        /// </summary>
        public int Aquired_Exp { get { return this.Exp == null ? 0 : (int)(this.Exp.After - this.Exp.Before); } }
        public long Aquired_EventCoin { get { return this.DistRewards == null || this.DistRewards.EventCoin == null ? 0 : DistRewards.EventCoin.After - DistRewards.EventCoin.Before; } }
        /// <summary>
        /// ランク（プレイヤーランク）
        /// </summary>
        public ImmutableBeforeAfterModel<int> Rank { get; private set; }
        public ImmutableBeforeAfterModel<long> Exp { get; private set; }
        public ImmutableBeforeAfterModel<long> ExpProgress { get; private set; }
        public ImmutableBeforeAfterModel<int> MaxStamina { get; private set; }
        public ImmutableBeforeAfterModel<int> MaxCost { get; private set; }
        public ImmutableBeforeAfterModel<int> MaxFriend { get; private set; }
        public ImmutableBeforeAfterModel<int> MaxBoxSlot { get; private set; }
        /// <summary>
        /// Both take 0 when their key is absent.
        /// </summary>
        public int NextRankExp { get; private set; }
        public int MaxRank { get; private set; }
        /// <summary>
        /// 各レベルの必要経験値テーブル（自身のレベルより高いレベルの必要経験値を得ることが出来る）
        /// </summary>
        public List<int> ExpTable { get; private set; }

        /// <summary>
        /// True only when the node has no children. Parse still continues afterwards, so the other
        /// properties are filled as usual.
        /// </summary>
        public bool IsEmpty { get; private set; }

        public SimpleJSON.JSONArray Campaign { get; private set; }

        /// <summary>
        /// 達成報酬（クラスでもらえたやつ）
        /// </summary>
        public List<ImmutableRewardModel> ClassMatchRewards { get; private set; }
        /// <summary>
        /// クラスマッチモデル
        /// </summary>
        public ClassMatchVO ClassMatch { get; private set; }
        /// <summary>
        /// On the full-result branch, each holds the raw sub-node, or a new empty JSONNode when the
        /// key is absent.
        /// </summary>
        public SimpleJSON.JSONNode ClassMatch_Before { get; private set; }
        public SimpleJSON.JSONNode ClassMatch_After { get; private set; }
        /// <summary>
        /// 闘技場
        /// </summary>
        public SimpleJSON.JSONNode Colosseum {get;private set;}

        public SimpleJSON.JSONNode Cup { get; private set; }

        public SimpleJSON.JSONNode BW { get; private set; }
        public SimpleJSON.JSONNode CB { get; private set; }

        /// <summary>
        /// Stays null when "tower" is absent and on the penalty branch.
        /// </summary>
        public ImmutableBattleTowerResultModel Tower { get; private set; }

        /// <summary>
        /// 「なかよし」からきた？
        /// </summary>
        public bool IsFriend { get;private set;}
        /// <summary>
        /// Holds the entire input node. It is set before the branch, so it is available for
        /// penalties and full results alike.
        /// </summary>
        public SimpleJSON.JSONNode RowData { get; private set; }

        /// <summary>
        /// Non-null only when the response carried to_time.
        /// </summary>
        public Penalty Penalty { get; private set; }

        /// <summary>
        /// Built only when the "othelloto_ticket_before" key passes validation. The model is then
        /// read with the base key "othelloto_ticket".
        /// </summary>
        public ImmutableBeforeAfterModel<int> CurrentOthellotoTicket { get; private set; }

        /// <summary>
        /// Null on the penalty branch. On the other branch it holds one entry per message, in array
        /// order.
        /// </summary>
        public List<ResultMessageModel> ResultMessageList { get; private set; }

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // An empty node is flagged, and parsing then goes on through the non-penalty branch.
            if (node.Count == 0)
            {
                this.IsEmpty = true;
            }
            this.RowData = node;

            DistRewards = new ImmutableDistRewardsModel(node);
            // The presence of to_time chooses the branch. For example, a node holding to_time and
            // pvp_type fills Penalty and leaves Rank, Exp and the other result properties null, so
            // Aquired_Exp reads 0.
            if (node["to_time"] != null)
            {
                // The string fields come from casts of the sub-nodes. _endTime goes through
                // ParseJSONValue with a default of 0.
                this.Penalty = new Penalty()
                {
                    _battleNo = (string)node["pvp_battle_no"],
                    _pvpType = (string)node["pvp_type"],
                    _status = (string)node["status"],
                    _endTime = AppModel.ParseJSONValue<double>(node, "to_time", 0)
                };
            }
            else
            {
                // 初回報酬
                if (AppModel.ValidateJSONValue(node, "first_play_reward"))
                {
                    // Left null when "first_play_reward" is absent.
                    this.FirstPlayReward = new ImmutableBattleRewardTotalModel(node["first_play_reward"]);
                }


                // Each before/after model is read with its base key and a default of 0.
                this.Rank = new ImmutableBeforeAfterModel<int>(node, "rank", 0);
                this.Exp = new ImmutableBeforeAfterModel<long>(node, "exp", 0);
                this.ExpProgress = new ImmutableBeforeAfterModel<long>(node, "exp_progress", 0);
                this.MaxStamina = new ImmutableBeforeAfterModel<int>(node, "max_stamina", 0);
                this.MaxCost = new ImmutableBeforeAfterModel<int>(node, "max_cost", 0);
                this.MaxFriend = new ImmutableBeforeAfterModel<int>(node, "max_friend", 0);
                this.MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);
                this.NextRankExp = AppModel.ParseJSONValue<int>(node, "next_rank_exp", 0);
                this.MaxRank = AppModel.ParseJSONValue<int>(node, "max_rank", 0);
                // Each child is converted with AsInt and the order is kept. For example, [100,
                // 250, 450] gives a list of three ints. The list is empty when the key is absent.
                this.ExpTable = ValidateJSONValue(node, "exp_table") ? node["exp_table"].Childs.Select(exp => exp.AsInt).ToList() : new List<int>();
                
                // In this model the "reward" array becomes a list of ImmutableRewardModel. In
                // ImmutableBattleProgressModel the same key name is parsed as a reward total
                // model.
                this.ClassMatchRewards = new List<ImmutableRewardModel>();
                if (AppModel.ValidateJSONValue(node, "reward"))
                {
                    foreach(var rewardNode in node["reward"].AsArray)
                    {
                        this.ClassMatchRewards.Add(new ImmutableRewardModel(rewardNode as JSONNode));
                    }
                }

                // Holds the raw array, or a new empty JSONArray when the key is absent, so
                // Campaign is non-null on this branch.
                this.Campaign = AppModel.ValidateJSONValue(node, "campaign") ? node["campaign"].AsArray : new JSONArray();

                // Never null on this branch: a parameterless ClassMatchVO stands in when
                // "class_match" is absent.
                if (AppModel.ValidateJSONValue(node, "class_match"))
                {
                    this.ClassMatch = new ClassMatchVO(node["class_match"]);
                }
                else
                {
                    this.ClassMatch = new ClassMatchVO();
                }

                this.ClassMatch_Before = AppModel.ValidateJSONValue(node, "class_match_before") ? node["class_match_before"] : new JSONNode();
                this.ClassMatch_After = AppModel.ValidateJSONValue(node, "class_match_after") ? node["class_match_after"] : new JSONNode();
                
                this.IsFriend = AppModel.ParseJSONValue<bool>(node, "is_friend", false);

                // Colosseum, Cup, BW and CB each hold their raw sub-node, or a new empty JSONNode
                // when the key is absent.
                this.Colosseum = AppModel.ValidateJSONValue(node, "colosseum") ? node["colosseum"] : new JSONNode();
                this.Cup = AppModel.ValidateJSONValue(node, "cup") ? node["cup"] : new JSONNode();
                this.BW = AppModel.ValidateJSONValue(node, "bwmatch") ? node["bwmatch"] : new JSONNode();

                // 最新のBackStabMatch
                this.BW = AppModel.ValidateJSONValue(node, "bwmatch") ? node["bwmatch"] : new JSONNode();

                this.CB = AppModel.ValidateJSONValue(node, "custom_battle") ? node["custom_battle"] : new JSONNode();

                // Tower stays null when the key is missing.
                if (AppModel.ValidateJSONValue(node, "tower"))
                {
                    this.Tower = new ImmutableBattleTowerResultModel(node["tower"]);
                }

                if (AppModel.ValidateJSONValue(node, "othelloto_ticket_before"))
                {
                    this.CurrentOthellotoTicket = new ImmutableBeforeAfterModel<int>(node, "othelloto_ticket", 0);
                }

                // 対戦終了画面のメッセージを解析
                this.ResultMessageList = new List<ResultMessageModel>();
                // The message array is read without a presence check. Each element becomes one
                // ResultMessageModel, in order.
                foreach (JSONNode rm in node["message"].AsArray)
                {
                    this.ResultMessageList.Add(new ResultMessageModel(rm));
                }
            }
        }
    }
}
