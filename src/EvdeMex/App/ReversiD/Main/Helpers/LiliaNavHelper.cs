/*
 * Decides where the Lilia navigation guide appears, using the user's LiliaStatus string, in which
 * each character holds one step's state as REQUIRE, NAVIAGATED or COMPLETED. Steps are checked in
 * a fixed order, and the first one not COMPLETED is the active step. Only the active step can show
 * an icon, and the tab to highlight is chosen from it. A null or empty status string is treated as
 * every step finished. ToContent maps a step to the screen content it leads to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    // ガチャ以外出現するタイミングな保証はないので、慎重に確認すること

    public static class LiliaNavHelper
    {
        public const string REQUIRE = "0";
        public const string NAVIAGATED = "1";
        public const string COMPLETED = "2";

        /// <summary>
        /// Priority order of the steps. GetCurrentActiveBit walks this list, so a step becomes
        /// active only after every step before it reads COMPLETED.
        /// </summary>
        private static readonly ReadOnlyCollection<LiliaStatusBit> LILIA_STATUS_BITS_ORDER =
            new List<LiliaStatusBit>
            {
                LiliaStatusBit.LILIA_GACHA,
                LiliaStatusBit.POWER_UP,
                LiliaStatusBit.QUEST,
                LiliaStatusBit.QUICK_BATTLE,
                LiliaStatusBit.DAIRY_COLOSSEUM,
                LiliaStatusBit.CLASSMATCH,
            }.AsReadOnly();

        /// <summary>
        /// Position in LILIA_STATUS_BITS_ORDER. A bit not in the list, such as UNKNOWN or NON_TAB,
        /// gives -1.
        /// </summary>
        public static int GetDisplayOrder(LiliaStatusBit bit)
        {
            return LILIA_STATUS_BITS_ORDER.IndexOf(bit);
        }
        
        public static bool IsValidUser => !string.IsNullOrEmpty(Status);
        
        
        /// <summary>
        /// Only the active step can require an icon, so at most one branch matches. The four
        /// battle-type steps all lead to the PVP_BATTLE tab.
        /// </summary>
        public static TabContent GetCurrentLiliaNavTabContent()
        {
            if (IsAllCompleted)
            {
                return TabContent.UNKNOWN;
            }
            if (RequiredLiliaIconAt(LiliaStatusBit.LILIA_GACHA))
            {
                return TabContent.GACHA;
            }
            if (RequiredLiliaIconAt(LiliaStatusBit.POWER_UP))
            {
                return TabContent.CARD_BOX;
            }
            if (RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH) ||
                RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE) ||
                RequiredLiliaIconAt(LiliaStatusBit.QUEST) ||
                RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM))
            {
                return TabContent.PVP_BATTLE;
            }

            return TabContent.UNKNOWN;
        }

        /// <summary>
        /// True only when bit is the active step. The active step is by construction not yet
        /// COMPLETED, so a NAVIAGATED step still qualifies.
        /// </summary>
        public static bool RequiredLiliaIconAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return false;
            }
            var currentActiveBit = GetCurrentActiveBit();
            if (currentActiveBit != bit)
            {
                return false;
            }
            return !IsCompletedAt(currentActiveBit);
        }

        /// <summary>
        /// Unlike the icon check, this ignores order and reads only the bit's own character. Any
        /// step still at REQUIRE asks for its panel, and the request stops once the value becomes
        /// NAVIAGATED or COMPLETED.
        /// </summary>
        public static bool RequiredNavigationPanelAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return false;
            }
            string val = ValueAt(bit);
            return val == REQUIRE;
        }

        /// <summary>
        /// Only COMPLETED counts as done; REQUIRE and NAVIAGATED both leave the step pending.
        /// </summary>
        public static bool IsCompletedAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return true;
            }
            // ここに来るのは誤った設定をした場合や最初からあるタブからの遷移
            var val = ValueAt(bit);
            return val == COMPLETED;
        }
        
        /// <summary>
        /// True when no listed step is pending, or when the user has no status string.
        /// </summary>
        public static bool IsAllCompleted
        {
            get
            {
                if (!IsValidUser)
                {
                    return true;
                }
                return GetCurrentActiveBit() == LiliaStatusBit.UNKNOWN;
            }
        }

        public static LiliaStatusBit GetCurrentActiveBit()
        {
            if (!IsValidUser)
            {
                return LiliaStatusBit.UNKNOWN;
            }
            foreach (var statusBit in LILIA_STATUS_BITS_ORDER)
            {
                if (!IsCompletedAt(statusBit))
                {
                    return statusBit;
                }
            }
            return LiliaStatusBit.UNKNOWN;
        }

        public static Content ToContent(LiliaStatusBit statusBit)
        {
            switch (statusBit)
            {
                case LiliaStatusBit.LILIA_GACHA:
                    return Content.GACHA_TOP;
                case LiliaStatusBit.QUICK_BATTLE:
                    return Content.PRACTICE_BATTLE_TOP;
                case LiliaStatusBit.QUEST:
                    return Content.QUEST_AREA;
                case LiliaStatusBit.POWER_UP:
                    return Content.CARD_BOX_TOP;
                case LiliaStatusBit.DAIRY_COLOSSEUM:
                    // PVPバトル、フォーカスダイアリーコロシアム
                    return Content.VS_PLAYER_TOP_FOCUS_DAIRY_COLOSSEUM;
                case LiliaStatusBit.CLASSMATCH:
                    return Content.CLASS_MATCH_TOP;
                default:
                    return Content.UNKNOWN;
            }
        }

        private static string Status
        {
            get
            {
                // 非ログインユーザだとnull
                var status = UserManager.Instance.User.LiliaStatus;
                return status;
            }
        }
        
        /// <summary>
        /// リリア案内ステータスビットを1~5で受け取ることを想定
        /// </summary>
        private static string ValueAt(LiliaStatusBit bit)
        {
            if (!IsValidUser)
            {
                return COMPLETED;
            }
            // bit 0自身はサーバーでは確認できない(タブアクセス中のタブアイコン管理のため)
            if (bit == LiliaStatusBit.NON_TAB)
            {
                return COMPLETED;
            }
            // A bit maps to the character at its integer value minus one. For example, with Status
            // "2210", a bit whose value is 3 reads index 2 and gets "1". If the index is outside
            // the string, the exception is swallowed and the default "0" is returned, so that step
            // counts as REQUIRE.
            int zeroBase = ((int)bit) - 1;
            string val = "0";
            try 
            {
                val = Status.Substring(zeroBase, 1);
            }
            catch (System.Exception)
            {
                // ignore
            }
            return val;
        }
    }
}
