/*
 * Parses one reward bundle from a JSON node: gold, the "vc" amount stored as StarPiece, cards,
 * evolution items and an event coin id and count. The reward nodes read by
 * ImmutableBattleProgressModel and the first-play reward in ImmutableBattleResultModel are all
 * turned into this model. Both lists are non-null after construction, and the card list is
 * reordered by CardSortHelper instead of keeping the JSON order.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// バトル総合報酬モデル
    /// </summary>
    public class ImmutableBattleRewardTotalModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        public ImmutableBattleRewardTotalModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// ゴールド総数
        /// </summary>
        public int Gold { get; private set; }

        /// <summary>
        /// 星の欠片総数
        /// </summary>
        public int StarPiece { get; private set; }

        /// <summary>
        /// 報酬カードリスト
        /// </summary>
        public List<Common.Essentials.ImmutableCardModel> Cards { get; private set; }

        /// <summary>
        /// 受け取ったアイテムリスト
        /// </summary>
        public List<ReversiD.Models.IEvoItem> EvoItems { get; private set; }

        /// <summary>
        /// イベントコインの ID
        /// </summary>
        public string EventCoinId { get; private set; }

        /// <summary>
        /// イベントコインの数
        /// </summary>
        public int EventCoin { get; private set; }

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // Both amounts default to 0 when their keys are absent. The "vc" key fills StarPiece.
            this.Gold = ParseJSONValue<int>(node, "gold", 0);
            this.StarPiece = ParseJSONValue<int>(node, "vc", 0);

            // カード取得
            this.Cards = new List<ImmutableCardModel>();
            // The card list starts empty so that Cards is non-null even without a "card" key.
            if (ValidateJSONValue(node, "card"))
            {
                SimpleJSON.JSONArray cardJSONArray = node["card"].AsArray;
                foreach (SimpleJSON.JSONNode cardJSONNode in cardJSONArray)
                {
                    var model = new ImmutableCardModel(cardJSONNode);
                    this.Cards.Add(model);
                }
            }
            // Cards is replaced by the list returned from CardSortHelper.Sort with
            // CardSort.GETTIME, so the final order comes from that sort and not from the JSON
            // array. The sort runs even when the list is empty.
            this.Cards = CardSortHelper.Sort(this.Cards, CardSort.GETTIME);

            // 進化素材をお食べ？
            this.EvoItems = new List<ReversiD.Models.IEvoItem>();
            // EvoItems is created before the check, so it is never null. Each element becomes an
            // EvoItemModel, in array order.
            if (ValidateJSONValue(node, "evoitem"))
            {
                SimpleJSON.JSONArray evoItemJSONArray = node["evoitem"].AsArray;
                foreach (SimpleJSON.JSONNode evoItemJSONNode in evoItemJSONArray)
                {
                    var model = new ReversiD.Models.EvoItemModel(evoItemJSONNode, 0);
                    this.EvoItems.Add(model);
                }
            }

            // With no event coin data, the id is null and the count is 0.
            this.EventCoinId = ParseJSONValue<string>(node, "event_coin_id", null);
            this.EventCoin = ParseJSONValue<int>(node, "event_coin", 0);
        }
    }
}
