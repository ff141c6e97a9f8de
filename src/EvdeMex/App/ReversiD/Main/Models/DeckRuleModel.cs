/*
 * Builds a deck rule from a JSON node once, in the constructor, and then answers questions about
 * it. The node supplies a cost cap, an official-rule flag, one target deck master, and a set of
 * required deck masters taken from four boolean keys. HasRule reports whether any restriction is
 * set at all. IsValidDeckMaster checks a candidate in a fixed priority: official rule first, then
 * the target, then the required set. The two public setters keep the target and the "any" state
 * from being active together, so the order in which they are called matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class DeckRuleModel : AppModel, IDeckRule, IBattleRule
    {
        /// <summary>
        /// 公式ルール時の採用可能デッキのコスト上限
        /// </summary>
        public const int OFFICIAL_RULE_MAX_COST = 180;

        /// <summary>
        /// 必要なデッキタイプ（複数扱い）
        /// </summary>
        private HashSet<DeckMaster> mNeedDeckMasters = new HashSet<DeckMaster>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node"></param>
        public DeckRuleModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// 採用可能デッキのコスト合計の上限
        /// </summary>
        public int DeckCost { get; private set; }
        /// <summary>
        /// 公式ルールかどうか
        /// </summary>
        public bool IsOfficialRule { get; private set; }
        /// <summary>
        /// 採用デッキタイプ
        /// </summary>
        public DeckMaster TargetDeckMaster { get; private set; }
        /// <summary>
        /// 必要となる称号が存在するかどうか
        /// </summary>
        public bool IsExistAnyDeckMasterState { get; private set; }
        /// <summary>
        /// ルールが存在しているかどうか
        /// </summary>
        /// <remarks>空ルールが設定されていないかを判定するため</remarks>
        public bool HasRule
        {
            get
            {
                // Returns true as soon as any one condition holds, so the order of checks does not
                // change the result. For example, a node whose only key is need_deck_type_control
                // set to true gives cost 0, not official, target UNKNOWN and any-flag false, but a
                // set of size 1, so the result is true. IsExistAnyDeckMasterState is never set by
                // Parse, only through its setter.
                if (this.DeckCost > 0)
                {
                    return true;
                }
                else if (this.IsOfficialRule)
                {
                    return true;
                }
                else if (this.TargetDeckMaster != DeckMaster.UNKNOWN)
                {
                    return true;
                }
                else if (this.IsExistAnyDeckMasterState)
                {
                    return true;
                }
                else if (this.mNeedDeckMasters.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 必須の称号タイプが複数が存在するかどうか
        /// </summary>
        public bool IsExistNeedDeckMasters
        {
            get
            {
                return this.mNeedDeckMasters.Count > 0;
            }
        }

        /// <summary>
        /// 指定したデッキ称号を目標とする称号ルールタイプを設定する
        /// </summary>
        /// <param name="deckMaster"></param>
        /// <remarks>
        /// いずれかの称号タイプは解除する
        /// </remarks>
        public void SetTargetDecKMaster(DeckMaster deckMaster)
        {
            // Clearing the any flag after setting a real target keeps at most one of the two
            // active. Passing UNKNOWN leaves the any flag as it was.
            this.TargetDeckMaster = deckMaster;
            if (this.TargetDeckMaster != DeckMaster.UNKNOWN)
            {
                this.IsExistAnyDeckMasterState = false;
            }
        }

        /// <summary>
        /// いずれかの称号タイプを設定する
        /// </summary>
        /// <param name="exist"></param>
        public void SetIsExistAnyDeckMasterState(bool exist)
        {
            // While a target is set, the flag is forced to false whatever the argument is. To turn
            // the any state on, first call SetTargetDecKMaster(DeckMaster.UNKNOWN).
            if (this.TargetDeckMaster != DeckMaster.UNKNOWN)
            {
                this.IsExistAnyDeckMasterState = false;
                return;
            }

            this.IsExistAnyDeckMasterState = exist;
        }

        /// <summary>
        /// 指定したデッキ称号が有効であるかを返す
        /// </summary>
        /// <param name="deckMaster"></param>
        /// <returns></returns>
        public bool IsValidDeckMaster(DeckMaster deckMaster)
        {
            // Under the official rule, every known deck master passes, and the target and the
            // required set are ignored.
            if (this.IsOfficialRule)
            {
                // 公式ルールなら何であれ
                return deckMaster != DeckMaster.UNKNOWN;
            }
            // A target overrides the required set: only that exact deck master passes.
            if (this.TargetDeckMaster != DeckMaster.UNKNOWN)
            {
                // 特定の称号
                return this.TargetDeckMaster == deckMaster;
            }
            if (this.mNeedDeckMasters.Count == 0)
            {
                // 必須指定がない
                return true;
            }

            // For example, with the set {BEATDOWN, CONTROL}, COMBINATION gives false and CONTROL
            // gives true. DeckCost and the any flag play no part in this check.
            return this.mNeedDeckMasters.Contains(deckMaster);
        }

        /// <summary>
        /// 指定したデッキ称号が必須であるかどうかを返す
        /// </summary>
        /// <param name="deckMaster"></param>
        /// <returns></returns>
        public bool IsNeedDeckMaster(DeckMaster deckMaster)
        {
            // Looks only at the required set and ignores the official flag and the target. It can
            // therefore return false for a deck master that IsValidDeckMaster accepts.
            return this.mNeedDeckMasters.Contains(deckMaster);
        }

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><param name="node"/>がnull</exception>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // When a key is missing, the defaults given here apply (0, false, UNKNOWN). With those
            // defaults HasRule is false unless some need flag is also set.
            this.DeckCost = AppModel.ParseJSONValue<int>(node, "deck_cost", 0);
            this.IsOfficialRule = AppModel.ParseJSONValue<bool>(node, "official_rule", false);
            this.TargetDeckMaster = AppModel.ParseEnum<DeckMaster>(node, "deck_master", DeckMaster.UNKNOWN);

            // 特殊なデッキタイプも複数指定になっている
            if (AppModel.ParseJSONValue<bool>(node, "need_deck_type_beatdown", false))
            {
                this.mNeedDeckMasters.Add(DeckMaster.BEATDOWN);
            }

            if (AppModel.ParseJSONValue<bool>(node, "need_deck_type_combination", false))
            {
                this.mNeedDeckMasters.Add(DeckMaster.COMBINATION);
            }

            if (AppModel.ParseJSONValue<bool>(node, "need_deck_type_control", false))
            {
                this.mNeedDeckMasters.Add(DeckMaster.CONTROL);
            }

            if (AppModel.ParseJSONValue<bool>(node, "need_deck_type_deck", false))
            {
                this.mNeedDeckMasters.Add(DeckMaster.DECK);
            }
        }
    }
}
