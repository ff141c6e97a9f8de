/*
 * Picks which mission tab to show first and stores those choices in user prefs. The start tab
 * comes from a forced display first, then an explicit tab name, then the last saved tab.
 * ForceDisplayRequired limits forced display to once per local date while mission info is open.
 */
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;

using EvdeMex.App.ReversiD.Prefs;

namespace EvdeMex.App.ReversiD.Main.Helpers {
    public static class MissionHelper {
        public static MissionType GetMissionTypeByIndex(int index) {
            // Clamps the index to 0 through 3 before the cast, so -2 gives 0 and 7 gives 3.
            if (index < 0) index = 0;
            var count = 3;
            if (index > count) index = count;

            return (MissionType)index;
        }

        /// <summary>
        /// 初期表示すべきタブタイプを返却する
        /// 初期: ビギナーミッション
        /// 全てクリア済みもしくは、強制表示要求時: デイリーミッション
        /// </summary>
        public static MissionType GetStartDisplayMissionType(bool forceDisplay, ImmutableMissionTypeListModel list, string tabName = null) {
            var allClear = list.IsAllBeginnerMissionsCompleted();

            // A forced display ignores both the tab name and the saved tab.
            if (forceDisplay) {
                if (allClear) return MissionType.DAILY;
                return MissionType.BEGINNER;
            }
            // The name check is not subject to allClear, so "beginner" returns BEGINNER even after
            // every beginner mission is complete.
            if (!string.IsNullOrEmpty(tabName)) return GetMissionTypeByName(tabName);

            var lastDisplay = UserPrefs.GetLastDisplayMissionType();
            var type = GetMissionTypeByIndex(lastDisplay);

            // A saved beginner tab is swapped for daily once all beginner missions are done.
            if (type == MissionType.BEGINNER && allClear) return MissionType.DAILY;
            return type;
        }

        public static void SaveLastDisplayMissionType(MissionType type) {
            UserPrefs.SaveLastDisplayMissionType(type);
        }

        /// <summary>
        /// 強制表示が必要な場合はTrueを返却する
        /// </summary>
        public static bool ForceDisplayRequired(ImmutableTopInfoModel topInfo) {
            // False when top info or mission info is missing, or missions are closed.
            if (topInfo == null || topInfo.MissionInfo == null || !topInfo.MissionInfo.IsOpen) return false;
            var lastTime = UserPrefs.GetLastForceDisplayMissionTime();
            // True while the stored time falls on another local date. The first call on a new day
            // returns true until SaveLastForceDisplayTime stores now.
            return !DateTimeUtils.IsSameLocalDate(APIClock.Instance.Now, lastTime);
        }

        public static void SaveLastForceDisplayTime() {
            UserPrefs.SaveLastForceDisplayMissionTime(APIClock.Instance.Now);
        }

        private static MissionType GetMissionTypeByName(string name) {
            switch (name) {
                case "beginner": return MissionType.BEGINNER;
                case "daily": return MissionType.DAILY;
                case "event": return MissionType.EVENT;
                case "total": return MissionType.TOTAL;
                // Unknown names fall back to the daily tab.
                default: return MissionType.DAILY;
            }
        }
    }
}
