/*
 * Static lookups that turn server strings, ids and JSON values into the enums used by the battle
 * UI, card images and class-match screens. Skill ids go through SkillIdToSkillType, which cuts out
 * a prefix token, then EffectStrToSkillType, and from the resulting SkillType on to an HP modifier
 * kind or a NumberStyle. HPModifierToStyle goes back into SkillTypeToStyle by matching enum member
 * names. SkillNameCache is shared static state that stays null until other code assigns it, and
 * until then SkillIdToSkillName returns string.Empty. The other helpers map rarity, card level,
 * card flags, tribes, evolution types and class-match ranks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// Being a static top-level class lets GetName below act as an extension method on Tribe.
    /// </summary>
    public static class CommonDefinition
    {
        //VAR============================================================================
        //デッキ枚数
        public static readonly int DECK_CAPACITY = 16;
        //カード経験値に必要なEXP数累計テーブル (レベル1が15, 2が35...)
        private static int[] cardGrowth = new int[] { 15, 35, 56, 78, 101, 126, 152, 179, 207, 237,
         268, 301, 336, 372, 410, 450, 492, 536, 582, 631, 682, 736, 792, 851, 913, 978, 1046, 1118,
         1193, 1272, 1355, 1442, 1534, 1630, 1731, 1837, 1948, 2065, 2188, 2317, 2452, 2594, 2743,
         2900, 3065, 3238, 3419, 3609, 3809, 4019, 4239, 4470, 4713, 4968, 5236, 5517, 5812, 6122,
         6448, 6790, 7149, 7526, 7922, 8338, 8774, 9232, 9713, 10218, 10748 };

        //クラスマッチ クラスID
        public static readonly Dictionary<string, ClassMatchId> classMatchIdMap = new Dictionary<string, ClassMatchId>() {{ "Di_0", ClassMatchId.DI_0 },
                                                                                                                    { "Di_1", ClassMatchId.DI_1 },
                                                                                                                    { "Di_2", ClassMatchId.DI_2 },
                                                                                                                    { "Di_3", ClassMatchId.DI_3 },
                                                                                                                        { "Pl_0", ClassMatchId.PL_0 },
                                                                                                                        { "Pl_1", ClassMatchId.PL_1 },
                                                                                                                        { "Pl_2", ClassMatchId.PL_2 },
                                                                                                                        { "Pl_3", ClassMatchId.PL_3 },
                                                                                                                            { "Go_0", ClassMatchId.GO_0 },
                                                                                                                            { "Go_1", ClassMatchId.GO_1 },
                                                                                                                            { "Go_2", ClassMatchId.GO_2 },
                                                                                                                            { "Go_3", ClassMatchId.GO_3 },
                                                                                                                                { "Si_0", ClassMatchId.SI_0 },
                                                                                                                                { "Si_1", ClassMatchId.SI_1 },
                                                                                                                                { "Si_2", ClassMatchId.SI_2 },
                                                                                                                                { "Si_3", ClassMatchId.SI_3 },
                                                                                                                                    { "Br_0", ClassMatchId.BR_0 },
                                                                                                                                    { "Br_1", ClassMatchId.BR_1 },
                                                                                                                                    { "Br_2", ClassMatchId.BR_2 },
                                                                                                                                    { "Br_3", ClassMatchId.BR_3 }
        };

        /// <summary>
        /// Maps skill id to display name; it is public and writable, so whichever code fills it
        /// decides what SkillIdToSkillName can find.
        /// </summary>
        public static Dictionary<string, string> SkillNameCache = null;

        //FNC============================================================================
        public static ClassMatchId ClassIdToEnum(string classId)
        {
            // The empty check runs first because ContainsKey throws on a null key; keys are
            // case-sensitive, so "di_0" gives UNKNOWN like any unlisted id.
            return !string.IsNullOrEmpty(classId) && classMatchIdMap.ContainsKey(classId) ? classMatchIdMap[classId] : ClassMatchId.UNKNOWN;
        }

        ////////////////////
        ///バトルUI用関数
        ///HP増減
        internal static HP_ModifierType SkillIdToHpModifierType(string skillId)
        {
            // Both cell damage ids are matched whole first, since SkillIdToSkillType would reduce
            // them to their second token "DMG" and so to DAMAGE.
            switch (skillId)
            {
                case "CELL_DMG_A":
                case "CELL_DMG_B":
                    return HP_ModifierType.SPECIAL_CELL_DMG;
                default:
                    // Every other id goes from id to SkillType to modifier; a null id reaches
                    // SkillIdToSkillType and throws on id.Contains.
                    return SkillTypeToModifierType(SkillIdToSkillType(skillId));
            }
        }

        internal static HP_ModifierType SkillTypeToModifierType(SkillType type)
        {
            //列名ですべての増減ワードに対応している場合 (server_stringとenumができるだけ同じになるように気を付けること)
            string str = type.ToString().ToUpperInvariant();
            // PREDATOR is the one type mapped by hand; every other type is matched by member name,
            // so SkillType.DRAIN becomes "DRAIN" and yields HP_ModifierType.DRAIN if that member
            // exists, else UNKNOWN.
            switch (type)
            {
                case SkillType.PREDATOR:
                    return HP_ModifierType.HEAL;
                default:
                    {
                        // Enum.IsDefined compares names case-sensitively, which is why str was
                        // upper-cased; once that check passes, the Parse cannot fail.
                        return Enum.IsDefined(typeof(HP_ModifierType), str)
                            ? (HP_ModifierType)Enum.Parse(typeof(HP_ModifierType), str, true)
                            : HP_ModifierType.UNKNOWN;
                    }
            }
        }

        //数字スタイル
        internal static NumberStyle HPModifierToStyle(HP_ModifierType fxType)
        {
            // These modifier kinds have fixed styles, and the pink and stripe-PB styles are
            // reached only from here, so a DRAIN modifier is striped even though SkillType.DRAIN
            // is green in SkillTypeToStyle.
            switch (fxType)
            {
                case HP_ModifierType.STANDARD_ATK:
                    return NumberStyle.ORANGE84;
                case HP_ModifierType.SPECIAL_CELL_DMG:
                case HP_ModifierType.SACRIFICE:
                case HP_ModifierType.COUNTER:
                    return NumberStyle.STRIPE84;
                case HP_ModifierType.DRAIN:
                    return NumberStyle.STRIPE_PB_84;
                case HP_ModifierType.CURSE:
                    return NumberStyle.PINK84;
                default:
                    // Any other kind is turned back into a SkillType by name and styled with the
                    // DEFAULT font, e.g. the HEAL modifier becomes SkillType.HEAL and so GREEN84;
                    // names with no SkillType counterpart give UNKNOWN.
                    string str = fxType.ToString().ToUpperInvariant();
                    if (Enum.IsDefined(typeof(SkillType), str))
                    {
                        SkillType type = (SkillType)Enum.Parse(typeof(SkillType), str, true);
                        return SkillTypeToStyle(type, NumberFontStyle.DEFAULT);
                    }
                    else
                    {
                        return NumberStyle.UNKNOWN;
                    }
            }
        }

        /// <summary>
        /// Same split as SkillIdToHpModifierType: the two cell damage ids get STRIPE84 directly,
        /// and every other id is styled from its parsed SkillType in the DEFAULT font.
        /// </summary>
        public static NumberStyle SkillIdToStyle(string skillId)
        {
            switch (skillId)
            {
                case "CELL_DMG_A":
                case "CELL_DMG_B":
                    return NumberStyle.STRIPE84;
                default:
                    return SkillTypeToStyle(SkillIdToSkillType(skillId), NumberFontStyle.DEFAULT);
            }
        }

        /// <summary>
        /// The type picks a colour family and fontStyle picks the set: ITALIC the 84I styles, BOLD
        /// the 84B styles, and any other value the plain styles. The groupings differ slightly
        /// between the three sets, as noted below.
        /// </summary>
        public static NumberStyle SkillTypeToStyle(SkillType type, NumberFontStyle fontStyle)
        {
            if (fontStyle == NumberFontStyle.ITALIC)
            {
                switch (type)
                {
                    case SkillType.BUFF:
                    case SkillType.PARAM_CHANGE:
                    case SkillType.EXPAND_HP:
                    case SkillType.PENETRATE:
                    case SkillType.CURSE_BUFF:
                    case SkillType.HASTE:
                    case SkillType.PREDATOR:
                        return NumberStyle.YELLOW84I;
                    case SkillType.PROTECTION:
                    case SkillType.DRAGON_SCALE:
                        return NumberStyle.LIGHTBLUE84I;
                    case SkillType.HEAL:
                    case SkillType.DRAIN:
                        return NumberStyle.GREEN84I;
                    case SkillType.DEBUFF:
                    case SkillType.DELAY:
                        return NumberStyle.BLUE84I;
                    case SkillType.POISON:
                        return NumberStyle.RED_PURPLE84I;
                    case SkillType.COUNTER:
                    case SkillType.DAMAGE:
                    case SkillType.CURSE_DAMAGE:
                        return NumberStyle.PURPLE84I;
                    case SkillType.AVOID:
                    case SkillType.LOCK_BS:
                    case SkillType.CELL_MODIFY:
                    case SkillType.UNDEAD:
                    case SkillType.SUMMON:
                    case SkillType.CONFUSION:
                    case SkillType.CURSE:
                    case SkillType.SHIFT_CURSE:
                        return NumberStyle.RED84I;
                    default:
                        // Unlisted types, EXTENTION and STATUSUP among them, fall back to purple
                        // in italic.
                        return NumberStyle.PURPLE84I;
                }
            }
            else if (fontStyle == NumberFontStyle.BOLD)
            {
                switch (type)
                {
                    case SkillType.BUFF:
                    case SkillType.PARAM_CHANGE:
                    case SkillType.EXPAND_HP:
                    case SkillType.PENETRATE:
                    case SkillType.CURSE_BUFF:
                    case SkillType.HASTE:
                    case SkillType.PREDATOR:
                        return NumberStyle.YELLOW84B;
                    case SkillType.PROTECTION:
                    case SkillType.DRAGON_SCALE:
                        return NumberStyle.LIGHTBLUE84B;
                    case SkillType.HEAL:
                    case SkillType.DRAIN:
                        return NumberStyle.GREEN84B;
                    case SkillType.DEBUFF:
                    case SkillType.DELAY:
                        return NumberStyle.BLUE84B;
                    case SkillType.POISON:
                        return NumberStyle.RED_PURPLE84B;
                    case SkillType.COUNTER:
                    case SkillType.DAMAGE:
                    case SkillType.CURSE_DAMAGE:
                        return NumberStyle.PURPLE84B;
                    case SkillType.AVOID:
                    case SkillType.LOCK_BS:
                    case SkillType.CELL_MODIFY:
                    case SkillType.UNDEAD:
                    case SkillType.SUMMON:
                    case SkillType.CONFUSION:
                    case SkillType.CURSE:
                    case SkillType.SHIFT_CURSE:
                        return NumberStyle.RED84B;
                    // Only the bold set gives these two types the rainbow style.
                    case SkillType.EXTENTION:
                    case SkillType.STATUSUP:
                        return NumberStyle.RAINBOW84B;
                    default:
                        return NumberStyle.PURPLE84B;
                }
            }
            else //DEFAULT
            {
                switch (type)
                {
                    case SkillType.HEAL:
                    case SkillType.DRAIN:
                        return NumberStyle.GREEN84;
                    case SkillType.BUFF:
                    case SkillType.PENETRATE:
                    case SkillType.CURSE_BUFF:
                    case SkillType.HASTE:
                        return NumberStyle.ORANGE84;
                    case SkillType.DEBUFF:
                    case SkillType.DELAY:
                        return NumberStyle.BLUE84;
                    case SkillType.DAMAGE:
                    case SkillType.CURSE_DAMAGE:
                        return NumberStyle.PURPLE84;
                    case SkillType.COUNTER:
                        return NumberStyle.STRIPE84;
                    // In the plain set PROTECTION and DRAGON_SCALE share BLUE84 with DEBUFF, where
                    // italic and bold give them light blue.
                    case SkillType.PROTECTION:
                    case SkillType.DRAGON_SCALE:
                        return NumberStyle.BLUE84;
                    case SkillType.POISON:
                        return NumberStyle.RED_PURPLE84;
                    case SkillType.AVOID:
                    case SkillType.LOCK_BS:
                    case SkillType.CELL_MODIFY:
                    case SkillType.UNDEAD:
                    case SkillType.SUMMON:
                    case SkillType.CONFUSION:
                    case SkillType.CURSE:
                    case SkillType.SHIFT_CURSE:
                        return NumberStyle.RED84;
                    // PARAM_CHANGE, EXPAND_HP and PREDATOR are yellow here while BUFF moves to
                    // orange; in italic and bold all seven of that group share yellow.
                    case SkillType.PARAM_CHANGE:
                    case SkillType.EXPAND_HP:
                    case SkillType.PREDATOR:
                        return NumberStyle.YELLOW84;
                    // Unlisted types, EXTENTION and STATUSUP among them, show yellow in the plain
                    // set, against purple in italic and bold.
                    default:
                        return NumberStyle.YELLOW84;
                }
            }
        }

        ///スキルID=>スキル名
        public static string SkillIdToSkillName(string id)
        {
            // Both a null cache and an unknown id give string.Empty, so callers cannot tell a
            // missing name from a name never loaded.
            if (SkillNameCache == null)
            {
                return string.Empty;
            }
            // Once the cache is set, id must not be null, because Dictionary.ContainsKey throws on
            // a null key.
            if (!SkillNameCache.ContainsKey(id))
            {
                return string.Empty;
            }

            return SkillNameCache[id];
        }
        /// <summary>
        /// スキルIDの先頭からスキル種別を割り出す
        /// <para>「スキル」の部分によく注意する!!</para>
        /// </summary>
        public static SkillType SkillIdToSkillType(string id)
        {
            // The bare id "AVOID" is matched whole because its token would not equal "AV", the
            // only avoid token EffectStrToSkillType knows.
            if (id == "AVOID")
            {
                return SkillType.AVOID;
            }
            // Ids containing "CELL" anywhere take the token after the first '_', so "CELL_DMG_A"
            // gives "DMG"; other ids take the token before it, so "BF_X" gives "BF", and an id
            // with no '_' stays whole. A "CELL" id with no '_' throws IndexOutOfRangeException.
            // "NullSkillDef" has no '_', stays whole and is then mapped to UNKNOWN.
            id = id.Contains("CELL") ? id.Split('_')[1] : id.Split('_')[0];

            //スキル種別 (ServerText上では効果と表記されている箇所: "PS", "HSP", "BF", "GOD", "DBF", "PR")
            return id == "NullSkillDef" ? SkillType.UNKNOWN : EffectStrToSkillType(id);
        }

        public static SkillType EffectStrToSkillType(string effectStr)
        {
            // Tokens are matched exactly and case-sensitively; several tokens can share one
            // SkillType, and anything unlisted gives UNKNOWN.
            switch (effectStr)
            {
                // GOD, DEMON and DRAGON count as buffs, the same as BF.
                case ("BF"):
                case ("GOD"):
                case ("DEMON"):
                case ("DRAGON"):
                    return SkillType.BUFF;
                case ("DBF"):
                    return SkillType.DEBUFF;
                case ("DMG"):
                    return SkillType.DAMAGE;
                case ("CTR"):
                    return SkillType.COUNTER;
                case ("PS"):
                    return SkillType.POISON;
                case ("PR"):
                    return SkillType.PROTECTION;
                case ("HL"):
                case ("HEAL"):
                    return SkillType.HEAL;
                case ("PRE"):
                    return SkillType.PREDATOR;
                case ("EH"):
                    return SkillType.PARAM_CHANGE;
                case ("AV"):
                    return SkillType.AVOID;
                case ("BSL"):
                    return SkillType.LOCK_BS;
                case ("DR"):
                    return SkillType.DRAIN;
                case ("IHP"):
                    return SkillType.EXPAND_HP;
                case ("CC"):
                    return SkillType.CELL_MODIFY;
                case ("SLU"):
                    return SkillType.EXTENTION;
                // Three tokens collapse into STATUSUP, which only the bold style set colours apart
                // from the fallback.
                case ("HUP"):
                case ("AUP"):
                case ("HAUP"):
                    return SkillType.STATUSUP;
                case ("UND"):
                    return SkillType.UNDEAD;
                case ("PEN"):
                    return SkillType.PENETRATE;
                case ("SMN"):
                    return SkillType.SUMMON;
                case ("CNF"):
                    return SkillType.CONFUSION;
                case ("CRS"):
                    return SkillType.CURSE;
                case ("CRSBF"):
                    return SkillType.CURSE_BUFF;
                case ("CRSDMG"):
                    return SkillType.CURSE_DAMAGE;
                case ("SFT"):
                    return SkillType.SHIFT_CURSE;
                case ("HST"):
                    return SkillType.HASTE;
                case ("DLY"):
                    return SkillType.DELAY;
                case ("DSCL"):
                    return SkillType.DRAGON_SCALE;
                default:
                    return SkillType.UNKNOWN;
            }
        }

        //*****カード画像でよく使う*****//
        ///レア度文字列=>Rarity
        public static Rarity GetRarityByText(string rarityText)
        {
            // A null or empty string gives default(Rarity), the enum's zero value; otherwise the
            // text must be an integer or int.Parse throws FormatException, and the number is cast
            // without a range check, so an unlisted value passes through and GetRarityType later
            // reports it as UNKNOWN.
            return string.IsNullOrEmpty(rarityText)
            ? default(Rarity)
            : (Rarity)int.Parse(rarityText);
        }

        ///Rarity=>レアタイプ
        public static RarityType GetRarityType(Rarity rarity)
        {
            // The _1 rarities get the plus types, separate from their plain counterparts: RATE_6
            // is A but RATE_6_1 is A_plus.
            switch (rarity)
            {
                case (Rarity.RATE_1):
                case (Rarity.RATE_2):
                case (Rarity.RATE_3):
                    return RarityType.C;
                case (Rarity.RATE_4):
                case (Rarity.RATE_5):
                    return RarityType.B;
                case (Rarity.RATE_6):
                case (Rarity.RATE_7):
                case (Rarity.RATE_8):
                    return RarityType.A;
                case (Rarity.RATE_9):
                case (Rarity.RATE_10):
                    return RarityType.S;
                case (Rarity.RATE_6_1):
                case (Rarity.RATE_7_1):
                case (Rarity.RATE_8_1):
                    return RarityType.A_plus;
                case (Rarity.RATE_9_1):
                    return RarityType.S_plus;
                default:
                    return RarityType.UNKNOWN;
            }
        }

        ///exp=>カード表示上のレベル
        public static int GetCardLevelByExp(int exp)
        {
            // cardGrowth is a cumulative, ascending threshold table, and each threshold with exp
            // >= it (written exp > threshold - 1) adds one level: exp 14 gives level 1, exp 15
            // gives 2, exp 35 gives 3. Zero or negative exp stays at 1, and with 69 entries the
            // level stops at 70 from exp 10748 upward. The loop stops at the first unmet
            // threshold, so the table must stay sorted.
            int i = 0;
            int cardLevel = 1;
            while (i < cardGrowth.Length && exp > cardGrowth[i] - 1)
            {
                i++;
                cardLevel++;
            }
            return cardLevel;
        }

        ///cardFlagStrから「新着カード」「カード保護」のEnumを取得
        internal static CardFlag GetCardFlagByString(string flag)
        {
            if (flag == null)
                return CardFlag.UNKNOWN;
            // Comparisons are exact and case-sensitive; any string other than "new" or "protect"
            // gives UNKNOWN.
            return flag == "new" ? CardFlag.NEW
            : flag == "protect" ? CardFlag.PROTECTED
            : CardFlag.UNKNOWN;
        }

        public static string GetName(this Tribe tribe)
        {
            // The array is indexed by the Tribe value, so its order has to follow the enum's
            // numeric values 0 to 5; any other value throws IndexOutOfRangeException.
            string[] tribeStr = { "UNKNOWN", "神", "魔", "龍", "GIANT", "ALL" };
            return tribeStr[(int)tribe];
        }

        //*****レベル記入例画像でよく使う*****//
        public static EvolutionType GetEvolutionTypeByText(string evolutionTypeText)
        {
            switch (evolutionTypeText)
            {
                case ("normal"):
                    return EvolutionType.NORMAL;
                case ("combat"):
                    return EvolutionType.COMBAT;
                default:
                    return EvolutionType.UNKNOWN;
            }
        }

        public static EvolutionType GetCanEvolutionType(JSONArray ary)
        {
            if (ary == null) return EvolutionType.UNKNOWN;
            // One entry is read as its text, so ["combat"] gives COMBAT; two entries give BOTH
            // without their contents being checked; zero or more than two give UNKNOWN.
            switch (ary.Count)
            {
                case (1):
                    // ary[0] becomes a string through SimpleJSON's implicit conversion before it
                    // is matched.
                    return GetEvolutionTypeByText(ary[0]);
                case (2):
                    return EvolutionType.BOTH;
                default:
                    return EvolutionType.UNKNOWN;
            }
        }

        //*****クラスマッチ画面で使用--------------------------//
        ///クラスID=>文字列Enum
        public static string GetClassName(ClassMatchId classId)
        {
            // Each of the 20 ids in classMatchIdMap has a display name; UNKNOWN and any other
            // value return an English error text rather than an empty string.
            switch (classId)
            {
                case ClassMatchId.BR_3:
                    return "銅3";
                case ClassMatchId.BR_2:
                    return "銅2";
                case ClassMatchId.BR_1:
                    return "銅1";
                case ClassMatchId.BR_0:
                    return "銅大師";
                case ClassMatchId.SI_3:
                    return "銀3";
                case ClassMatchId.SI_2:
                    return "銀2";
                case ClassMatchId.SI_1:
                    return "銀1";
                case ClassMatchId.SI_0:
                    return "銀大師";
                case ClassMatchId.GO_3:
                    return "金3";
                case ClassMatchId.GO_2:
                    return "金2";
                case ClassMatchId.GO_1:
                    return "金1";
                case ClassMatchId.GO_0:
                    return "金大師";
                case ClassMatchId.PL_3:
                    return "白金3";
                case ClassMatchId.PL_2:
                    return "白金2";
                case ClassMatchId.PL_1:
                    return "白金1";
                case ClassMatchId.PL_0:
                    return "白金大師";
                case ClassMatchId.DI_3:
                    return "鑽石3";
                case ClassMatchId.DI_2:
                    return "鑽石2";
                case ClassMatchId.DI_1:
                    return "鑽石1";
                case ClassMatchId.DI_0:
                    return "鑽石大師";
                default:
                    return "Invalid class name.";
            }
        }
        /// <summary>
        /// Matching is exact; "evil" maps to DEMON, and "other", null and every unmatched value
        /// give OTHER, so only GOD, DEMON, DRAGON or OTHER come back.
        /// </summary>
        public static TribeFilter GetTribeFilter(string value)
        {
            switch (value)
            {
                case "god":
                    return TribeFilter.GOD;
                case "evil":
                    return TribeFilter.DEMON;
                case "dragon":
                    return TribeFilter.DRAGON;
                case "other":
                default:
                    return TribeFilter.OTHER;
            }
        }
    }
}
