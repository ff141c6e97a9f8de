/*
 * Judges whether a card may be added as a power-up material and, when it would be wasted, why.
 * Validate and GetDisableUselessMessage each call Update first, which stores the inputs and
 * precomputes the level, skill-rate and plus-value projections in instance fields. Every public
 * Validate method and GetDisableUselessReasons reads only those fields, so calling them directly
 * gives results for the last Update. Validate runs the checks in a fixed order and returns the
 * first failure. The useless check can collect several reasons at once, which the message table
 * turns into help text.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// パワーアップ（強化）素材の選択入力値を評価するヘルパクラス
    /// </summary>
    public class PowerUpMaterialValidator
    {
        /// <summary>
        /// DeckValidator
        /// </summary>
        private DeckValidator mDeckValidator;

        /// <summary>
        /// チェック
        /// </summary>
        private ImmutablePowerUpCheckModel mCheck;

        /// <summary>
        /// パワーアップカード
        /// </summary>
        private ImmutableCardModel mPowerUpCard;

        /// <summary>
        /// マテリアル
        /// </summary>
        private List<ImmutableCardModel> mMaterials;

        /// <summary>
        /// 新材料
        /// </summary>
        private ImmutableCardModel mNewMaterial;

        /// <summary>
        /// 参考値 - 現在のスキルレベルアップ確率
        /// </summary>
        private double mCurrentSkillLevelUpRate;

        /// <summary>
        /// 参考値 - 現在の連携スキルレベルアップ確率
        /// </summary>
        private double mCurrentComboSkillLevelUpRate;

        /// <summary>
        /// 参考値 - 次の強化でレベルが最大値になるかどうか
        /// </summary>
        private bool mWillIsMaxLevel;

        /// <summary>
        /// HP+値が加算可能かどうか
        /// </summary>
        private bool mAddableHPPlus;

        /// <summary>
        /// ATK+値が加算可能かどうか
        /// </summary>
        private bool mAddableATKPlus;

        /// <summary>
        /// 基本スキルのレベルアップ素材かどうか
        /// </summary>
        private bool mIsSkillLevelUpMaterial;

        /// <summary>
        /// 連携スキルのレベルアップ素材かどうか
        /// </summary>
        private bool mIsComboSkillLevelUpMaterial;

        /// <summary>
        /// 新しい強化素材が指定したカード群とマテリアル群に対して、使用不可能なマテリアル（パワーアップの入力対象として不適切である）理由の一覧を返す.
        /// </summary>
        public CardDisableReason Validate(DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            // Must run before the checks below, since each of them reads the fields that Update
            // sets.
            Update(deckValidtor, check, powerUpCard, materials, newMaterial);

            //------------------------------------
            // Check Order
            //------------------------------------

            if (!ValidatePowerUpTarget())
            {
                // The order decides which single reason the caller sees. For example, a protected
                // card that is also in a deck reports PROTECTED, and USELESS is reached only after
                // every other check has passed.
                return CardDisableReason.POWERUP_TARGET;
            }
            if (!ValidateMax())
            {
                return CardDisableReason.MAX_LEVEL;
            }
            if (!ValidateProtect())
            {
                return CardDisableReason.PROTECTED;
            }
            if (!ValidateDeck())
            {
                return CardDisableReason.DECK;
            }
            if (!ValidateLeader())
            {
                return CardDisableReason.LEADER;
            }
            if (!ValidateFavorite())
            {
                return CardDisableReason.FAVORITE;
            }
            if (!ValidateMaxSelected())
            {
                return CardDisableReason.MAX_SELECTED;
            }
            if (!ValidateGold())
            {
                return CardDisableReason.SHORT_GOLD;
            }
            if (!ValidateUseless())
            {
                return CardDisableReason.USELESS;
            }

            return CardDisableReason.OK;
        }

        /// <summary>
        /// Uselessであるときのヘルプメッセージを返す.
        /// </summary>
        public string GetDisableUselessMessage(DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            // Refreshes the cached state the same way Validate does, so this can be called without
            // a prior Validate.
            Update(deckValidtor, check, powerUpCard, materials, newMaterial);

            string message = string.Empty;
            // Each reason becomes one newline-terminated line, and no reasons yields an empty
            // string.
            List<DisableUselessReason> reasons = GetDisableUselessReasons();
            foreach (DisableUselessReason reason in reasons)
            {
                // A reason without a table entry is skipped instead of causing a lookup failure.
                if (USELESS_REASON_MESSAGE_TABLE.ContainsKey(reason))
                {
                    message += USELESS_REASON_MESSAGE_TABLE[reason] + "\n";
                }
            }
            return message;
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update(DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            mDeckValidator = deckValidtor;
            mCheck = check;
            mPowerUpCard = powerUpCard;
            mMaterials = materials;
            mNewMaterial = newMaterial;

            // Projects the level from the materials list as passed; newMaterial is not part of
            // this call.
            int atainLevelAfter = check.CalculateAtainLevelAfter(powerUpCard, materials);
            // True when the card is already at max level or the projection reaches MaxLevel. For
            // example, MaxLevel 50 with a projected 52 gives true, because overshooting counts as
            // reaching the cap.
            mWillIsMaxLevel = powerUpCard.IsMaxLevel || atainLevelAfter >= powerUpCard.MaxLevel;

            // These rates are later compared with 1.0. A value of 1.0 or more means the current
            // materials already make the skill level-up certain, so more skill material cannot
            // raise the chance.
            mCurrentSkillLevelUpRate = check.CalculatePrimarySkillLevelUpRate(powerUpCard, materials);
            mCurrentComboSkillLevelUpRate = check.CalculateSecondarySkillLevelUpRate(powerUpCard, materials);
            // These two flags depend on newMaterial, unlike the rates and plus flags, which depend
            // only on the card and the existing materials.
            mIsSkillLevelUpMaterial = PowerUpValidator.IsValidSkillLevelUpMaterial(powerUpCard, newMaterial);
            mIsComboSkillLevelUpMaterial = PowerUpValidator.IsValidComboSkillLevelUpMaterial(powerUpCard, newMaterial);
            mAddableHPPlus = check.AddablePlusHP(powerUpCard, materials);
            mAddableATKPlus = check.AddablePlusATK(powerUpCard, materials);
        }

        /// <summary>
        /// 選択できるマテリアル数の最大数分を選択しているかどうかを返す.
        /// </summary>
        public bool ValidateMaxSelected()
        {
            if (PowerUpValidator.IsMaxSelected(mMaterials))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 選択したカードが、パワーアップの入力対象として適切かどうかを返す
        /// </summary>
        public bool ValidatePowerUpTarget()
        {
            // Compares unique ids, so the card being powered up can never be chosen as its own
            // material.
            if (mPowerUpCard.UqId == mNewMaterial.UqId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保護されているかどうかを返す.
        /// </summary>
        public bool ValidateProtect()
        {
            if (mNewMaterial.IsProtect)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// デッキを構築できるかどうかを返す.
        /// </summary>
        public bool ValidateDeck()
        {
            // Copies the list, so the candidate is added only for this check and the list held in
            // mMaterials stays unchanged.
            List<ImmutableCardModel> materials = new List<ImmutableCardModel>(mMaterials);
            materials.Add(mNewMaterial);
            if (!mDeckValidator.IsCreatableNormalDeck(materials))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// カードがリーダーかどうかを返す.
        /// </summary>
        public bool ValidateLeader()
        {
            if (mDeckValidator.IsUsingLeaderCard(mNewMaterial))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// お気に入りかどうかを返す.
        /// </summary>
        public bool ValidateFavorite()
        {
            if (UserManager.Instance.User.Favorite.IsExist(mNewMaterial))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// パワーアップを実行できる最低ゴールドを所持しているかどうかを返す.
        /// </summary>
        public bool ValidateGold()
        {
            // Gold is checked against the current materials only; newMaterial is not passed.
            if (PowerUpValidator.IsShortGold(mCheck, mPowerUpCard, mMaterials))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stock内のカードが全て「最大レベルである」または「突破不可能でありレベルアップ条件を満たしていない」時は Off.
        /// </summary>
        public bool ValidateMax()
        {
            // Returns true as soon as any form of growth remains. It returns false only when the
            // level, both skills and both plus values are all saturated.
            if (!mWillIsMaxLevel)
            {
                // まだレベルアップの余地があるので、On.
                return true;
            }
            // A skill below its max level still counts as saturated once its level-up rate is 1.0
            // or more. For example, a rate of 1.0 on a skill that is not at max falls through to
            // the next check.
            if (!PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Primary) && mCurrentSkillLevelUpRate < 1.0)
            {
                // スキルLvレベルアップの余地にあるので、On.
                return true;
            }
            if (!PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Secondary) && mCurrentComboSkillLevelUpRate < 1.0)
            {
                // 連携スキルLvレベルアップの余地にあるので、On.
                return true;
            }
            if (mAddableHPPlus)
            {
                // HP+が加算可能なので、On.
                return true;
            }
            if (mAddableATKPlus)
            {
                // ATK+が加算可能なので、On.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 無駄な素材選択かどうかを返す.
        /// </summary>
        public bool ValidateUseless()
        {
            // The material counts as useless when at least one reason was collected, so an empty
            // list passes.
            List<DisableUselessReason> reasons = GetDisableUselessReasons();
            return reasons.Count == 0;
        }

        /// <summary>
        /// 無駄な素材選択だった場合のその理由一覧を返す.
        /// </summary>
        public List<DisableUselessReason> GetDisableUselessReasons()
        {
            List<DisableUselessReason> reasons = new List<DisableUselessReason>();
            var primarySkillMax = PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Primary);
            var secondarySkillMax = PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Secondary);
            // True only if newMaterial levels the primary skill and that skill is already at max
            // or its rate is already at least 1.0, meaning the material's skill value would be
            // wasted.
            var isSkillMaxUseless = mIsSkillLevelUpMaterial && (mCurrentSkillLevelUpRate >= 1.0 || primarySkillMax);
            var isSecondarySkillMaxUseless = mIsComboSkillLevelUpMaterial && (mCurrentComboSkillLevelUpRate >= 1.0 || secondarySkillMax);
            // Plus skills are read from the candidate material, while the addable flags describe
            // the target card with the current materials.
            var hasHPlusSkill = mCheck.HasHPlusSkill(mNewMaterial);
            var hasATKlusSkill = mCheck.HasATKPlusSkill(mNewMaterial);
            var hasPlusSkill = hasHPlusSkill || hasATKlusSkill;
            // True when the primary skill gives the candidate no value: either it is not a
            // primary-skill material, or that path is already saturated. The next line does the
            // same for the combo skill.
            var skillMaxUselessIfNotSkillMaterial = !mIsSkillLevelUpMaterial || isSkillMaxUseless;
            var secondarySkillMaxUselessIfNotSecondarySkillMaterial = !mIsComboSkillLevelUpMaterial || isSecondarySkillMaxUseless;

            // LvがMaxで？プラスSkillもなく？スキルLv上限で？ComboSkill上限である？ならUseless
            if (mWillIsMaxLevel && !hasPlusSkill && skillMaxUselessIfNotSkillMaterial && secondarySkillMaxUselessIfNotSecondarySkillMaterial)
            {
                // Added only when every gain path is closed. For example: the target is capped,
                // the candidate levels only the primary skill, that skill's rate is 1.0, and the
                // candidate has no plus skill. Both helper flags are then true, so LV_MAX is added
                // here and SKILL_RATE_MAX is added below as well.
                reasons.Add(DisableUselessReason.LV_MAX);
            }
            // Lvが上がらないスキルで？判定素材候補で？Lvでブロックされ？プラスSkillも持っていないなら
            if (primarySkillMax && mIsSkillLevelUpMaterial && mWillIsMaxLevel && !hasPlusSkill && secondarySkillMaxUselessIfNotSecondarySkillMaterial)
            {
                // The skill-specific reasons can pile up alongside LV_MAX. Each one also requires
                // that the other skill path gives no value and that the candidate has no plus
                // skill.
                reasons.Add(DisableUselessReason.SKILL_LV_MAX);
            }
            // Skill発動確率が上がらないスキルで？判定素材候補で？Lvでブロックされ？プラスSkillも持っていないなら
            if (mCurrentSkillLevelUpRate >= 1.0 && mIsSkillLevelUpMaterial && mWillIsMaxLevel && !hasPlusSkill && secondarySkillMaxUselessIfNotSecondarySkillMaterial)
            {
                // Same shape as SKILL_LV_MAX, but triggered by the rate reaching 1.0 instead of
                // the skill level; both can be added together.
                reasons.Add(DisableUselessReason.SKILL_RATE_MAX);
            }
            // Lvが上がらない連携スキルで？判定素材候補で？Lvでブロックされ？プラスSkillも持っていないなら
            if (secondarySkillMax && mIsComboSkillLevelUpMaterial && mWillIsMaxLevel && !hasPlusSkill && skillMaxUselessIfNotSkillMaterial)
            {
                // Mirrors the primary-skill checks for the combo skill, and requires that the
                // primary skill path gives no value.
                reasons.Add(DisableUselessReason.COMBO_SKILL_LV_MAX);
            }
            // 連携Skill発動確率が上がらないスキルで？判定素材候補で？Lvでブロックされ？プラスSkillも持っていないなら
            if (mCurrentComboSkillLevelUpRate >= 1.0 && mIsComboSkillLevelUpMaterial && mWillIsMaxLevel && !hasPlusSkill && skillMaxUselessIfNotSkillMaterial)
            {
                reasons.Add(DisableUselessReason.COMBO_SKILL_RATE_MAX);
            }
            // HP+が上がらないのでここで弾く
            if (!mAddableHPPlus && hasHPlusSkill)
            {
                // HP+スキルではなくATK+スキルかつATK+が加算可能なら除外しない
                if (!hasATKlusSkill || (hasATKlusSkill && !mAddableATKPlus))
                {
                    // HP+だけが上がらないならここ
                    if (mWillIsMaxLevel && skillMaxUselessIfNotSkillMaterial && secondarySkillMaxUselessIfNotSecondarySkillMaterial)
                    {
                        // These plus reasons require a plus skill, while the five earlier reasons
                        // require none, so they never appear together. HP+ is reported only if
                        // ATK+ cannot make up for it. For example, a material with an HP+ skill
                        // when HP+ cannot be added, but also an ATK+ skill when ATK+ can be added,
                        // adds nothing.
                        reasons.Add(DisableUselessReason.PLUS_HP_MAX);
                    }
                }
            }
            // ATK+が上がらないのでここで弾く
            if (!mAddableATKPlus && hasATKlusSkill)
            {
                // ATK+スキルではなくHP+スキルかつHP+が加算可能なら除外しない
                if (!hasHPlusSkill || (hasHPlusSkill && !mAddableHPPlus))
                {
                    // ATK+だけが上がらないならここ
                    if (mWillIsMaxLevel && skillMaxUselessIfNotSkillMaterial && secondarySkillMaxUselessIfNotSecondarySkillMaterial)
                    {
                        // Mirrors the HP+ case. A material with both plus skills, when neither
                        // value can be added, gets both PLUS_HP_MAX and PLUS_ATK_MAX.
                        reasons.Add(DisableUselessReason.PLUS_ATK_MAX);
                    }
                }
            }
            // The list may hold several reasons. Their order follows the checks above, and that
            // order fixes the line order of the help message.
            return reasons;
        }

        /// <summary>
        /// Uselessであるときのヘルプメッセージ
        /// </summary>
        private static readonly Dictionary<DisableUselessReason, string> USELESS_REASON_MESSAGE_TABLE = new Dictionary<DisableUselessReason, string>() {
            {
                DisableUselessReason.LV_MAX, "等級已達MAX。"
            },
            {
                DisableUselessReason.SKILL_LV_MAX, "技能等級已達MAX。"
            },
            {
                DisableUselessReason.SKILL_RATE_MAX, "技能等級上升機率已達100%。"
            },
            {
                DisableUselessReason.COMBO_SKILL_LV_MAX, "連攜技能等級已達MAX。"
            },
            {
                DisableUselessReason.COMBO_SKILL_RATE_MAX, "連攜技能等級上升機率已達100%。"
            },
            {
                DisableUselessReason.PLUS_HP_MAX, "HP＋值已達MAX。"
            },
            {
                DisableUselessReason.PLUS_ATK_MAX, "ATK＋值已達MAX。"
            },
        };

        /// <summary>
        /// 無駄な素材だった場合の理由
        /// </summary>
        public enum DisableUselessReason
        {
            /// <summary>
            /// レベルが上限に達しているため
            /// </summary>
            LV_MAX,

            /// <summary>
            /// カードのスキルのレベルが上限に達している
            /// </summary>
            SKILL_LV_MAX,

            /// <summary>
            /// カードのスキルの発動確率としての成長限界である
            /// </summary>
            SKILL_RATE_MAX,

            /// <summary>
            /// カードの連携スキルのレベルが上限に達している
            /// </summary>
            COMBO_SKILL_LV_MAX,

            /// <summary>
            /// カードの連携スキルの発動確率としての成長限界である
            /// </summary>
            COMBO_SKILL_RATE_MAX,

            /// <summary>
            /// HP＋がカードには発生しない
            /// </summary>
            PLUS_HP_MAX,

            /// <summary>
            /// ATK＋がカードには発生しない
            /// </summary>
            PLUS_ATK_MAX,
        }
    }
}
