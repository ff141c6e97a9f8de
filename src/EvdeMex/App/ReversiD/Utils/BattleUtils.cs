/*
 * Converts battle values between enums, short text symbols and numbers. Region and tribe symbols
 * go both ways, and the region pair shares the BLACK and WHITE constants so that parsing matches
 * formatting. Skill parameters arrive as SimpleJSON nodes whose key decides the scaling: multiples
 * pass through unchanged, percents are divided by 100, and absolute counts are rounded half away
 * from zero through STMath. ResolveParamToInt also accepts a named token that reads the deck
 * capacity from an IBattleConstant instead of parsing a number.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils.Essentials;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class BattleUtils
    {
		/// <summary>
		/// Shared by RegionToSymbol and SymbolToRegion, so the symbols written and the symbols
		/// parsed always agree.
		/// </summary>
		private const string BLACK = "B";
		private const string WHITE = "W";

        // ここから戦闘用メソッド 切り取って良いよ
        #region AboutBattle

        public static Region InvertRegion(this Region region)
        {
            // BLACK becomes WHITE and BOTH stays BOTH; every other value, including WHITE and
            // UNKNOWN, becomes BLACK.
            return region == Region.BLACK ? Region.WHITE : (region == Region.BOTH ? Region.BOTH : Region.BLACK);
        }

        /// <summary>
        /// 復活に反映すべきリージョンを取得する
        /// </summary>
        public static Region GetUndeadRegion(Region skillRegion, SkillTarget skillTarget)
        {
            // A BOTH target affects both sides, and SELF keeps the caster's region. ENEMY flips
            // the caster's region, so a WHITE skill aimed at the enemy gives BLACK. Any other
            // target gives UNKNOWN.
            return skillTarget == SkillTarget.BOTH ?
                           Region.BOTH :
                           skillTarget == SkillTarget.ENEMY ?
                           InvertRegion(skillRegion) :
                           skillTarget == SkillTarget.SELF ?
                           skillRegion :
                           Region.UNKNOWN;
        }

		public static string RegionToSymbol(Region region)
		{
			// Anything but BLACK, including BOTH and UNKNOWN, is written as the white symbol, so
			// SymbolToRegion reads it back as WHITE.
			return region == Region.BLACK ? BLACK : WHITE;
		}

        public static string TribeToSymbol(Tribe tribe)
        {
            // A tribe outside the four cases gets the text in the default branch, and
            // SymbolToTribe rejects that text by throwing.
            switch (tribe)
            {
                case Tribe.GOD:
                    return "g";
                case Tribe.DEMON:
                    return "e";
                case Tribe.DRAGON:
                    return "d";
                case Tribe.ALL:
                    return "a";
                default:
                    // case NONE:がなくなったが、一応。
                    return "unknown symbol";
            }
        }

		public static string SpecialToSymbol(SpecialCellType special)
		{
			// Special cell types not listed here map to an empty string.
			return special == SpecialCellType.HEAL ? "♡" :
                special == SpecialCellType.DMG_A ? "!" :
                special == SpecialCellType.DMG_B ? "!!" :
                special == SpecialCellType.SAVOID ? "X" :
                special == SpecialCellType.QUESTION ? "?" : string.Empty;
		}

        public static Region SymbolToRegion(string symbol)
        {
            // Only the exact strings held by BLACK and WHITE match; any other text, including
            // null, gives UNKNOWN.
            switch (symbol)
            {
                case BLACK:
                    return Region.BLACK;
                case WHITE:
                    return Region.WHITE;
                default:
                    return Region.UNKNOWN;
            }
        }

        public static Tribe SymbolToTribe(string symbol)
        {
            // The list position is cast straight to Tribe, so the order must match the enum's
            // numeric values: an empty string gives 0, "g" gives 1 and "a" gives 5.
            var symbolList = new List<string>() { "", "g", "e", "d", "n", "a" };
            var index = symbolList.IndexOf(symbol);
            if (index < 0)
            {
                throw new Exception("unknown symbol");
            }

            return (Tribe) index;
        }

        /// <summary>
        /// Keys are tried in a fixed order (mlt, prct, per, absl, flip, piece), and the first
        /// non-null one decides. For example, {"prct": 25} gives 0.25 and {"absl": 2.5} gives 3. A
        /// node with none of these keys throws.
        /// </summary>
        public static float ResolveParam_ForCondition(JSONNode param)
        {
			if (param == null)
			{
				throw new Exception("can't resolve param since param is null.");
			}
			
            if (param["mlt"] != null)
            {
                return ResolveParamMultiple(param["mlt"].AsFloat);
            }
            else if (param["prct"] != null)
            {
					return ResolveParamPercent(param["prct"].AsFloat);
            }
            else if (param["per"] != null)
            {
					return ResolveParamPercent(param["per"].AsFloat);
            }
            else if (param["absl"] != null)
            {
                return ResolveParamAbsolute(param["absl"].AsFloat);
            }
			else if (param["flip"] != null)
			{
				return ResolveParamAbsolute(param["flip"].AsFloat);
			}
			else if (param["piece"] != null)
			{
				return ResolveParamAbsolute(param["piece"].AsFloat);
			}
			
			throw new Exception(string.Format("invalid skill parameter : {0}", param));
        }

        /// <summary>
        /// SkillHelper.csのParseParam
        /// </summary>
        public static float ResolveParam_ForCalcMethod(JSONNode param)
        {
            // Uses the same key order and scaling as ResolveParam_ForCondition; null or unmatched
            // input throws in the same way.
            if (param == null)
            {
                throw new Exception("can't resolve param since param is null.");
            }

            if (param["mlt"] != null)
            {
                return ResolveParamMultiple(param["mlt"].AsFloat);
            }
            else if (param["prct"] != null)
            {
                return ResolveParamPercent(param["prct"].AsFloat);
            }
            else if (param["per"] != null)
            {
                return ResolveParamPercent(param["per"].AsFloat);
            }
            else if (param["absl"] != null)
            {
                return ResolveParamAbsolute(param["absl"].AsFloat);
            }
            else if (param["flip"] != null)
            {
                return ResolveParamAbsolute(param["flip"].AsFloat);
            }
            else if (param["piece"] != null)
            {
                return ResolveParamAbsolute(param["piece"].AsFloat);
            }

            throw new Exception(string.Format("invalid skill parameter : {0}", param));
        }

        public static float ResolveParamPercent(float v)
        {
            // Turns a percent into a fraction, so 150 becomes 1.5.
            return v * 0.01f;
        }

        public static float ResolveParamMultiple(float v)
        {
            return v;
        }

        public static float ResolveParamAbsolute(float v)
        {
            // Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3; the whole number is
            // returned as a float.
            return STMath.RoundToInt(v);
        }

        /// <summary>
        /// SkillHelper.csにあるparseIntWrapperを拡張したもの
        /// </summary>
        public static int ResolveParamToInt(string floatStr, bool isPlayersRegion, IBattleConstant constant)
        {
            // The token deck_capacity is not numeric; it resolves to the deck capacity of the side
            // chosen by isPlayersRegion.
            if (floatStr == "deck_capacity")
            {
                return constant.DECK_CAPACITY(isPlayersRegion);
            }
            // Numeric text is rounded half away from zero, so "2.5" gives 3.
            try
            {
                // Parsed with the invariant culture. Text that cannot be parsed, or null, gives
                // 0.
                return STMath.RoundToInt(float.Parse(floatStr, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #endregion
    }
}
