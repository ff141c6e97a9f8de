/*
 * Keeps a time-based bonus list for each menu highlight target, read from JSON, and tells
 * subscribers which targets switched on or off. Update replaces every list and forces a report for
 * all kept targets. Run checks once, then checks again on each APIClock tick until Stop is called.
 * Check rebuilds each list for the current time and puts the changed targets, or all targets when
 * forced, into one map sent in a single event. The boolean properties read the current lists, and
 * the tab and group flags OR together the flags of their sub-items.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SimpleJSON;

using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Models;

using EvdeMex.App.ReversiD.Main.Events;

namespace EvdeMex.App.ReversiD.Main.Helpers {
    public static class MenuHighlightScheduler {
        /// <summary>
        /// Holds only targets whose list is not always empty, so a missing key reads as disabled in
        /// EnabledAt.
        /// </summary>
        private static Dictionary<MenuHighlightTarget, ImmutableBonusListModel> mDic = new Dictionary<MenuHighlightTarget, ImmutableBonusListModel>();
        /// <summary>
        /// Cleared at the start of each Parse and Check and refilled with the targets to report,
        /// mapped to their new enabled state.
        /// </summary>
        private static Dictionary<MenuHighlightTarget, bool> mUpdateDic = new Dictionary<MenuHighlightTarget, bool>();

        public static bool PowerUpEnabled { get { return EnabledAt(MenuHighlightTarget.POWER_UP); } }
        public static bool EvolutionEnabled { get { return EnabledAt(MenuHighlightTarget.EVOLUTION); } }
        public static bool SaleEnabled { get { return EnabledAt(MenuHighlightTarget.SALE); } }
        public static bool EvoItemEnabled { get { return EnabledAt(MenuHighlightTarget.EVOITEM); } }
        public static bool QuestEnabled { get { return EnabledAt(MenuHighlightTarget.QUEST); } }
        public static bool EventEnabled { get { return EnabledAt(MenuHighlightTarget.EVENT); } }
        public static bool TowerEnabled { get { return EnabledAt(MenuHighlightTarget.TOWER); } }

        public static bool PvPClassMatchEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_CLASS_MATCH); } }
        public static bool PvPColosseumEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_COLOSSEUM); } }
        public static bool PvPQuickEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_QUICK); } }
        public static bool PvPNearEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_NEAR); } }
        public static bool PvPIdEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_ID); } }
        public static bool PvPFriendEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_FRIEND); } }
        public static bool PvPFriendSearchEnabled { get { return PvPNearEnabled || PvPIdEnabled || PvPFriendEnabled; } }
        /// <summary>
        /// Practice battle lights for the same three friend-search modes plus quick match.
        /// </summary>
        public static bool PvPPracticeBattleEnabled { get { return PvPNearEnabled || PvPIdEnabled || PvPFriendEnabled || PvPQuickEnabled; } }
        public static bool PvPCustomBattleEnabled { get { return EnabledAt(MenuHighlightTarget.PVP_CUSTOM_BATTLE); } }

        public static bool VsCpuEnabled { get { return EventEnabled || QuestEnabled || TowerEnabled; } }    
        public static bool VsPlayerEnabled { get { return PvPColosseumEnabled || PvPClassMatchEnabled || PvPPracticeBattleEnabled || PvPCustomBattleEnabled; } }    

        public static bool GachaEnabled { get { return EnabledAt(MenuHighlightTarget.GACHA); } }
        public static bool TabShopEnabled { get { return EnabledAt(MenuHighlightTarget.SHOP); } }
        public static bool TabCardBoxEnabled { get { return PowerUpEnabled || EvolutionEnabled || SaleEnabled || EvoItemEnabled; } }

        public static bool TabBattleEnabled { get { return VsCpuEnabled || VsPlayerEnabled; } }
        /// <summary>
        /// Reads the same GACHA target as GachaEnabled.
        /// </summary>
        public static bool TabGachaEnabled { get { return EnabledAt(MenuHighlightTarget.GACHA); } }
        public static bool TabMenuEnabled { get { return EnabledAt(MenuHighlightTarget.MENU); } }

        /// <summary>
        /// Starts with an empty handler so Check can raise it with no null test even when nothing
        /// is subscribed.
        /// </summary>
        private static event EventHandler<MenuHighlightEventArgs> MenuHighlighChangeEvent = (sender, e) => { };

        public static void Update(JSONNode newJSON) {
            Parse(newJSON);
            // Forced, so subscribers get the state of every kept target even where Exist did not
            // change.
            Check(true);
        }

        public static void Run() {
            // An unforced check before registering reports any change since the last check now,
            // not only at the next tick.
            Check(false);
            APIClock.Instance.RegisterTickEvent(OnTick);
        }

        public static void Stop() {
            APIClock.Instance.UnregisterTickEvent(OnTick);
        }

        public static void RegisterEvent(EventHandler<MenuHighlightEventArgs> action) {
            // Removing first means a handler registered twice is still subscribed only once.
            UnregisterEvent(action);
            MenuHighlighChangeEvent += action;
        }

        public static void UnregisterEvent(EventHandler<MenuHighlightEventArgs> action) {
            MenuHighlighChangeEvent -= action;
        }

        public static void Check() {
            Check(true);
        }

        private static void Check(bool forceUpdate) {
            mUpdateDic.Clear();
            // The keys are copied to a list because the loop assigns entries of mDic while it
            // walks them.
            mDic.Keys.ToList().ForEach((key) => {
                var oldModel = mDic[key];
                var beforeEnabled = oldModel.Exist;
                // Rebuilding the list at the current time and comparing Exist before and after
                // finds targets that crossed a period boundary. For example, a bonus that started
                // between ticks goes from false to true, so the target is recorded as true and the
                // new model is stored.
                var newModel = oldModel.CreateNewList(APIClock.Instance.Now);
                var afterEnabled = newModel.Exist;

                // When not forced, an unchanged target keeps its old model.
                if (beforeEnabled != afterEnabled || forceUpdate) {
                    mUpdateDic[key] = afterEnabled;
                    mDic[key] = newModel;
                }
            });

            // No event is raised on a check where nothing was recorded.
            if (mUpdateDic.Count > 0) {
                MenuHighlighChangeEvent(null, new MenuHighlightEventArgs(mUpdateDic));
            }
        }

        private static void Parse(JSONNode node) {
            mDic.Clear();
            mUpdateDic.Clear();

            // Walks the enum upward from POWER_UP while its integer value is below 18. The
            // lower-cased name is the JSON key, so POWER_UP reads "power_up".
            for (var target = MenuHighlightTarget.POWER_UP; (int)target < 18; target++) {
                var jsonKey = target.ToString().ToLowerInvariant();

                // A null node still builds one list per target, with null data.
                var list = new ImmutableBonusListModel(APIClock.Instance.Now, node == null ? null : node[jsonKey]); 
                // Lists that are always empty are dropped, so those targets never enter Check or
                // raise events.
                if (!list.IsAlwaysEmpty) mDic[target] = list;
            }
        }

        private static ImmutableBonusListModel GetBonusListAt(MenuHighlightTarget target) {
            if (!mDic.ContainsKey(target)) return null;
            return mDic[target];
        }

        private static bool EnabledAt(MenuHighlightTarget target) {
            var list = GetBonusListAt(target);
            return list == null ? false : list.Exist;
        }

        private static void OnTick(object sender, APIClockEventArgs args) {
            Check(false);
        }
    }
}
