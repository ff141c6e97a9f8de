/*
 * Works out which special effects apply to a card under a given deck type and records them as a
 * list of CardSpecialInfoType values. The constructor runs three checks in order: the cost change
 * from DeckHelper, the HP and attack coefficients by tribe from the deck type's element
 * correction, and registration in SilverBulletRegistry. The cost check adds at most one entry, the
 * element check at most two and the registry check at most one. TypeCount and HasSpecial are fixed
 * from the list once the checks finish, and IsPositiveType classifies each type as positive or
 * not.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードの特別な効果情報を保持するモデル
    /// </summary>
    public class CardSpecialInfo
    {
        /// <summary>
        /// HomeField is never added by the checks in this class, and IsPositiveType treats it like
        /// UNKNOWN by returning false.
        /// </summary>
        public enum CardSpecialInfoType
        {
            UNKNOWN,

            COST_DOWN,
            COST_UP,

            ATK_DOWN,
            ATK_UP,

            HP_DOWN,
            HP_UP,

            SKILL_UPDOWN,

        HomeField,
        }

        public CardSpecialInfo(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            // The list must exist before the checks, since each one appends to it; the resulting
            // order is cost, then HP, then attack, then the registry entry.
            Types = new List<CardSpecialInfoType>();
            CheckCostCut(info, card);
            CheckElementCorrection(info, card);
            CheckSilverBullet(card);
            // These values are snapshots: Types is a public mutable list, and later changes to it
            // do not update TypeCount or HasSpecial.
            TypeCount = Types.Count;
            HasSpecial = TypeCount > 0;
        }

        /// <summary>
        /// カードのコスト減少数を取得する
        /// </summary>
        public int CostCut { get; private set; }

        /// <summary>
        /// カードに攻撃力の上昇または減少エフェクトが発動しているか
        /// </summary>
        public bool HasATKElementCorrection { get { return Types.Contains(CardSpecialInfoType.ATK_UP) || Types.Contains(CardSpecialInfoType.ATK_DOWN); } }
        
        /// <summary>
        /// カードに体力の上昇または減少エフェクトが発動しているか
        /// </summary>
        public bool HasHPElementCorrection { get { return Types.Contains(CardSpecialInfoType.HP_UP) || Types.Contains(CardSpecialInfoType.HP_DOWN); } }

        /// <summary>
        /// カードに特殊効果が適用されているかを取得する
        /// </summary>
        public bool HasSpecial { get; private set; }

        /// <summary>
        /// カードに適用されている特殊効果の種類リストを取得する
        /// </summary>
        public List<CardSpecialInfoType> Types { get; private set; }
        
        /// <summary>
        /// カードに適用されている効果の数を取得する
        /// </summary>
        public int TypeCount { get; private set; }

        public bool IsPositiveType(CardSpecialInfoType type)
        {
            // Cost types run the other way from ATK and HP: COST_DOWN is positive and COST_UP is
            // not. SKILL_UPDOWN counts as positive, and unlisted types fall through to false.
            switch (type)
            {
                case CardSpecialInfoType.COST_UP:
                    return false;
                case CardSpecialInfoType.COST_DOWN:
                    return true;
                case CardSpecialInfoType.ATK_UP:
                    return true;
                case CardSpecialInfoType.ATK_DOWN:
                    return false;
                case CardSpecialInfoType.HP_UP:
                    return true;
                case CardSpecialInfoType.HP_DOWN:
                    return false;
                case CardSpecialInfoType.SKILL_UPDOWN:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// カードのコスト増減数をチェック
        /// </summary>
        private void CheckCostCut(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            // A positive cut means the card costs less, so 2 yields COST_DOWN, -1 yields COST_UP
            // and 0 adds nothing.
            CostCut = DeckHelper.GetCostCut(info, card);
            if (CostCut > 0)
            {
                Types.Add(CardSpecialInfoType.COST_DOWN);
            }
            else if (CostCut < 0)
            {
                Types.Add(CardSpecialInfoType.COST_UP);
            }
        }

        /// <summary>
        /// カードの体力・攻撃力増減数をチェック
        /// </summary>
        private void CheckElementCorrection(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            // Without element correction no HP or attack entries are added; info itself must be
            // non-null here.
            if (info.ElementCorrection == null)
            {
                return;
            }
            var e = info.ElementCorrection;
            // Both coefficients start at the neutral 1.0, so tribes other than GOD, DEMON and
            // DRAGON add no entries.
            var hp = 1.0f;
            var atk = 1.0f;
            switch (card.Tribe)
            {
                case Tribe.GOD:
                    hp = e.GodHPCoefficient;
                    atk = e.GodAttackCoefficient;
                    break;
                // DEMON cards read the Evil coefficients.
                case Tribe.DEMON:
                    hp = e.EvilHPCoefficient;
                    atk = e.EvilAttackCoefficient;
                    break;
                case Tribe.DRAGON:
                    hp = e.DragonHPCoefficient;
                    atk = e.DragonAttackCoefficient;
                    break;
            }

            // Values are compared against exactly 1: hp 1.2 with atk 0.8 adds HP_UP and then
            // ATK_DOWN, while 1.0 adds nothing.
            if (hp > 1)
            {
                Types.Add(CardSpecialInfoType.HP_UP);
            }
            else if (hp < 1)
            {
                Types.Add(CardSpecialInfoType.HP_DOWN);
            }

            if (atk > 1)
            {
                Types.Add(CardSpecialInfoType.ATK_UP);
            }
            else if (atk < 1)
            {
                Types.Add(CardSpecialInfoType.ATK_DOWN);
            }
        }

        /// <summary>
        /// カードの居たらすげぇ弾考慮
        /// </summary>
        private void CheckSilverBullet(ImmutableCardModel card)
        {
            // A registered card gets SKILL_UPDOWN, which is always the last entry in the list.
            if (SilverBulletRegistry.IsRegisterSilverBullet(card))
            {
                Types.Add(CardSpecialInfoType.SKILL_UPDOWN);
            }
        }
    }
}
