/*
 * Holds two read-only models used around a battle. ImmutableBattleModel bundles the player's
 * choices: area, stage, deck, helper and bonus list. Its constructor is private, so code outside
 * the class must go through Create, which puts in a normal deck when none is given.
 * ImmutableBattleProgressModel parses a progress response once at construction into a total
 * reward, an optional reward, evolution items and an extra-battle notification, and then only
 * exposes those fields.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 対戦モデル
    /// </summary>
    public class ImmutableBattleModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="area"></param>
        /// <param name="stage"></param>
        /// <param name="deck"></param>
        /// <param name="helper"></param>
        ImmutableBattleModel(IBattleArea area, IBattleStage stage, ICardDeck deck, IBattleHelper helper, List<ReversiD.Models.IBonus> bonusList)
        {
            // None of the arguments is checked here. Only the deck is kept non-null, and that is
            // done by Create before it calls this constructor.
            this.SelectedArea = area;
            this.SelectedStage = stage;
            this.SelectedHelper = helper;
            this.SelectedDeck = deck;
            this.BonusList = bonusList;
        }

        /// <summary>
        /// インスタンスを返す
        /// </summary>
        /// <param name="area"></param>
        /// <param name="stage"></param>
        /// <param name="deck"></param>
        /// <param name="helper"></param>
        /// <returns></returns>
        /// <exception cref="NullReferenceException"><paramref name="area"/>,<paramref name="stage"/>が null</exception>
        /// <remarks><paramref name="deck"/> が null の場合は通常デッキを代入する</remarks>
        public static ImmutableBattleModel Create(IBattleArea area, IBattleStage stage,
            ICardDeck deck, IBattleHelper helper, List<ReversiD.Models.IBonus> bonusList)
        {
            // A null deck is replaced with CardDeckModel(DeckType.NORMAL, 1). Every instance built
            // through Create therefore has a non-null SelectedDeck.
            if (deck == null)
            {
                // デッキが指定されてなければ通常デッキを代入する
                deck = new CardDeckModel(DeckType.NORMAL, 1);
            }

            // Area, stage, helper and bonusList are passed through unchanged, so any of them may
            // be null.
            return new ImmutableBattleModel(area, stage, deck, helper, bonusList);
        }

        /// <summary>
        /// 選択したエリア
        /// </summary>
        public IBattleArea SelectedArea { get; protected set; }

        /// <summary>
        /// 選択したステージ
        /// </summary>
        public IBattleStage SelectedStage { get; protected set; }

        /// <summary>
        /// 選択したヘルパー
        /// </summary>
        public IBattleHelper SelectedHelper { get; protected set; }

        /// <summary>
        /// 選択したデッキ
        /// </summary>
        /// <remarks>
        /// nullにはならない
        /// バトル終了時にデッキが選択されていない場合は「通常デッキ」が自動で代入される
        /// 自分の場合でもnullの場合は「通常デッキ」が自動で生成される
        /// </remarks>
        public ICardDeck SelectedDeck { get; protected set; }

        /// <summary>
        /// Holds the caller's list reference itself, so later changes to that list show through
        /// here. It is null if the caller passed null.
        /// </summary>
        public List<ReversiD.Models.IBonus> BonusList { get; protected set; }

        /// <summary>
        /// 最終ステージに到達すると解放される、称号を必要とするか
        /// </summary>
        /// <remarks>
        /// クエスト最終ステージに到達したが、称号の解放が必要である
        /// </remarks>
        public bool RequiredUnlockAreaAchievementIfAreaCleared
        {
            get
            {
                // A missing area or stage gives false instead of throwing, so this property is
                // safe to read on a partially filled model.
                if (this.SelectedArea == null || this.SelectedStage == null)
                {
                    return false;
                }

                // Non-quest areas never require the unlock, whatever the stage.
                if (!this.SelectedArea.IsQuest)
                {
                    return false;
                }

                // True only when the stage number equals the area's MaxStageCount. For example, in
                // a quest area with MaxStageCount 10, stage No 10 gives true and stage No 9 gives
                // false.
                return this.SelectedArea.MaxStageCount == this.SelectedStage.No;
            }
        }
    }

    /// <summary>
    /// 対戦進行モデル
    /// </summary>
    public class ImmutableBattleProgressModel : AppModel
    {
        /// <summary>
        /// 報酬リスト
        /// </summary>
        private ImmutableBattleRewardTotalModel mRewardTotal;
        /// <summary>
        /// Stays null when the "reward" key fails validation, so readers of Reward must handle
        /// null.
        /// </summary>
        private ImmutableBattleRewardTotalModel mReward;
        /// <summary>
        /// Never null after Parse, though it may be empty.
        /// </summary>
        private List<ReversiD.Models.IEvoItem> mEvoItems;
        private Battles.Environment.ExtraBattleNotification mExtraBattleNotification;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImmutableBattleProgressModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// 総報酬
        /// </summary>
        public ImmutableBattleRewardTotalModel RewardTotal { get { return this.mRewardTotal; } }

        public ImmutableBattleRewardTotalModel Reward { get { return this.mReward; } }

        /// <summary>
        /// 進化素材一覧
        /// </summary>
        public List<ReversiD.Models.IEvoItem> EvoItems { get { return this.mEvoItems; } }

        /// <summary>
        /// 追加バトルの報酬配布通知
        /// </summary>
        public Battles.Environment.ExtraBattleNotification ExtraBattle { get { return this.mExtraBattleNotification; } }

        public override string ToString()
        {
            // String.Format writes a null argument as an empty string, so a missing Reward shows
            // as "Reward=".
            return String.Format("[ImmutableBattleProgressModel: RewardTotal={0}, Reward={1}, EvolutionItems={2}]", RewardTotal, Reward, EvoItems);
        }

    #region private methods

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // total_reward is parsed without a presence check, unlike reward and evoitem. The
            // reward model receives whatever node["total_reward"] yields.
            this.mRewardTotal = new ImmutableBattleRewardTotalModel(node["total_reward"]);
            if (ValidateJSONValue(node, "reward"))
            {
                this.mReward = new ImmutableBattleRewardTotalModel(node["reward"]);
            }

            // The list is created before the presence check so that EvoItems is non-null even when
            // "evoitem" is absent.
            this.mEvoItems = new List<ReversiD.Models.IEvoItem>();
            if (ValidateJSONValue(node, "evoitem"))
            {
                SimpleJSON.JSONArray evoItemJSONArray = node["evoitem"].AsArray;
                foreach (SimpleJSON.JSONNode evoItemJSONNode in evoItemJSONArray)
                {
                    // Each array element becomes one EvoItemModel, and the JSON order is kept.
                    var model = new ReversiD.Models.EvoItemModel(evoItemJSONNode, 0);
                    this.mEvoItems.Add(model);
                }
            }

            // The extra_battle sub-node is handed to Create without a presence check, the same way
            // as total_reward.
            this.mExtraBattleNotification = Battles.Environment.ExtraBattleNotification.Create(node["extra_battle"]);
        }

    #endregion
    }
}
