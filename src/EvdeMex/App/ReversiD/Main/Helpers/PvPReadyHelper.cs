/*
 * Decides whether live PvP connection and play are allowed, and routes the main scene's PvP
 * navigation to the screen for each battle type. Two rule chains, ValidateLive and ValidatePlay,
 * check in a fixed order and return the first reason that blocks connecting; the Connectable
 * properties reduce that reason to a bool. Other code can add Func<bool> vetoes through
 * RegisterConnectableFunc, and any veto returning false makes both chains report TEMP. Each Start
 * method does nothing until the main scene's root controller is initialized, and the type
 * predicates group PvPReadyType values into an auto-matching set and a practice set.
 */
using System.Collections.Generic;
using System;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class PvPReadyHelper
    {
        /// <summary>
        /// True only when every live check passes; the specific reason from ValidateLive is dropped
        /// here.
        /// </summary>
        public static bool ConnectableLive
        {
            get {
                PvPReadyDisableReason resaon = ValidateLive();
                bool ret = (resaon == PvPReadyDisableReason.OK);
                return ret;
            }
        }

        /// <summary>
        /// Uses the shorter ValidatePlay chain, which skips the app mode, device setting, battle
        /// restriction and web view checks, so this can be true while ConnectableLive is false.
        /// </summary>
        public static bool ConnectablePlay
        {
            get {
                return (ValidatePlay() == PvPReadyDisableReason.OK);
            }
        }

        /// <summary>
        /// An invitation can be confirmed only when PvP is not disabled and nothing covers the main
        /// scene: no alert, no locked front stage or tab bar, no modal layer and no web view.
        /// </summary>
        public static bool ValidConfirmInvitationState
        {
            get {
                if(DisabledPvPSetting)
                {
                    return false;
                }
                if(MainSceneHelper.ExistedAlert
                   || MainSceneHelper.LockedFrontStage
                   || MainSceneHelper.LockedTabBar
                   || MainSceneHelper.PresentedModalLayer
                   || MainSceneHelper.ExistedWebView
                  )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Routes the practice types to their navigation screens; any other type, including the
        /// auto-matching ones, does nothing here. FN goes through StartFriendNear with a null
        /// group.
        /// </summary>
        public static void StartPracticeBattle(PvPReadyType type)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            switch(type)
            {
            case PvPReadyType.FD:
                MainScene.Instance.PvPReadyNavigation.PushSearchFriendDirect();
                break;
            case PvPReadyType.FL:
                MainScene.Instance.PvPReadyNavigation.PushSearchFriendList();
                break;

            case PvPReadyType.FN:
                StartFriendNear(null);
                break;

            case PvPReadyType.QU:
                MainScene.Instance.PvPReadyNavigation.PushSelectDeckQuickBattle();
                break;
            }
        }

        /// <summary>
        /// The group, null when called from StartPracticeBattle, is passed unchanged into the ready
        /// info model.
        /// </summary>
        public static void StartFriendNear(string pvpGroup)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }

            var info = new PvPFriendNearReadyInfoModel(pvpGroup);
            MainScene.Instance.PvPReadyNavigation.PushSearchFriendNear(info);
        }

        public static void StartColosseum(ColosseumReadyInfoModel info)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckColosseum(info);
        }

        public static void StartClassMatch(ClassMatchReadyInfoModel info)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckClassMatch(info);
        }

        public static void StartCup(CupReadyInfoModel info)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckCup(info);
        }

        public static void StartBWMatch(BWMatchReadyInfoModel info)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckBWMatch(info);
        }

        public static void StartCustomBattle(CustomBattleReadyInfoModel info)
        {
            if(!MainSceneHelper.InitedRootController)
            {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckCustomBattle(info);
        }

        /// <summary>
        /// Sends the leave request for the ticket's battle type on the current session. Only FN
        /// also needs the group, and FD and FL have no case, so nothing is sent for them.
        /// </summary>
        public static void LeaveMatchingTicket(PvPReadyType readyType, string ticket, string pvpGroup)
        {
            var session = UserManager.Instance.Session;
            switch(readyType)
            {
            case PvPReadyType.CB: PvPBattleCustomBattleLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.BW: PvPBattleBWMatchLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.CP: PvPBattleCupLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.CM: PvPBattleClassMatchLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.CS: PvPBattleColosseumLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.QU: PvPBattleQuickSearchLeaveAPI.Send(session, ticket); break;
            case PvPReadyType.FN: PvPBattleNearSearchLeaveAPI.Send(session, ticket, pvpGroup); break;
            }
        }

        /// <summary>
        /// Turns live PvP on through the navigation's connectable check or leaves it; nothing
        /// happens while the root controller or the navigation does not exist yet.
        /// </summary>
        public static void ActivatePvPLive(bool enabled)
        {
            if(!MainSceneHelper.InitedRootController ||
               MainScene.Instance.PvPReadyNavigation == null)
            {
                return;
            }
            if(enabled)
            {
                MainScene.Instance.PvPReadyNavigation.AuthLiveIfConnectable();
            }
            else
            {
                MainScene.Instance.PvPReadyNavigation.Leave();
            }
        }

        /// <summary>
        /// Removing the delegate before adding it keeps any one delegate from being listed twice,
        /// so repeated registration is harmless.
        /// </summary>
        public static void RegisterConnectableFunc(Func<bool> func)
        {
            UnregisterConnectableFunc(func);
            mConnectableFuncs.Add(func);
        }

        public static void UnregisterConnectableFunc(Func<bool> func)
        {
            mConnectableFuncs.Remove(func);
        }

        /// <summary>
        /// The same six types satisfy this predicate and the next two, so changing one list without
        /// the others makes them disagree.
        /// </summary>
        public static bool IsAutoMatchingReadyType(PvPReadyType readyType)
        {
            return
                (readyType == PvPReadyType.CM) || (readyType == PvPReadyType.CS) ||
                (readyType == PvPReadyType.CP) || (readyType == PvPReadyType.QU) ||
                (readyType == PvPReadyType.BW) || (readyType == PvPReadyType.CB);
        }

        public static bool RequireFirstSelectDeckPvPType(PvPReadyType readyType)
        {
            return
                (readyType == PvPReadyType.CM) || (readyType == PvPReadyType.CS) ||
                (readyType == PvPReadyType.CP) || (readyType == PvPReadyType.QU) ||
                (readyType == PvPReadyType.BW) || (readyType == PvPReadyType.CB);
        }

        public static bool RequireReadyCompleteDisplay(PvPReadyType readyType)
        {
            return
                (readyType == PvPReadyType.CM) || (readyType == PvPReadyType.CS) ||
                (readyType == PvPReadyType.CP) || (readyType == PvPReadyType.QU) ||
                (readyType == PvPReadyType.BW) || (readyType == PvPReadyType.CB);
        }

        /// <summary>
        /// Trial decks and practice battles share the same four types.
        /// </summary>
        public static bool IsUsableTrialDeck(PvPReadyType readyType)
        {
            return
                (readyType == PvPReadyType.QU) || (readyType == PvPReadyType.FD) ||
                (readyType == PvPReadyType.FL) || (readyType == PvPReadyType.FN);
        }

        public static bool IsPracticeBattle(PvPReadyType readyType)
        {
            return
                (readyType == PvPReadyType.QU) || (readyType == PvPReadyType.FD) ||
                (readyType == PvPReadyType.FL) || (readyType == PvPReadyType.FN);
        }

        /// <summary>
        /// Vetoes run in registration order and stop at the first false; with none registered the
        /// result is true.
        /// </summary>
        private static bool ValidateConnectableFuncs()
        {
            foreach(var func in mConnectableFuncs)
            {
                if(!func())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The first failing check decides the reason, e.g. an active veto during maintenance
        /// yields TEMP, not PVP_MAINTENANCE.
        /// </summary>
        private static PvPReadyDisableReason ValidateLive()
        {
            if(!ValidateConnectableFuncs())
            {
                return PvPReadyDisableReason.TEMP; 
            }
            if(ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT)
            {
                return PvPReadyDisableReason.INVALID_APP_MODE;
            }
            if(DisabledPvPSetting)
            {
                return PvPReadyDisableReason.DISABLED_DEVICE_SETTING;
            }
            if(AppAPI.IsLiveMaintenance)
            { 
                return PvPReadyDisableReason.PVP_MAINTENANCE;
            }
            // The session must hold a live server for any live connection.
            if(UserManager.Instance.Session.LiveServer == null)
            {
                return PvPReadyDisableReason.INVALID_LIVE_SERVER;
            }
            if(!FirstPlayHelper.Completed)
            {
                return PvPReadyDisableReason.FIRST_PLAY;
            }
            if(BattleStatusHelper.IsRestrictionPvP)
            {
                return PvPReadyDisableReason.BATTLE_RESTRICTION;
            }
            if(MainSceneHelper.ExistedWebView)
            {
                return PvPReadyDisableReason.IN_WEBVIEW;
            }
            return PvPReadyDisableReason.OK;
        }

        private static PvPReadyDisableReason ValidatePlay()
        {
            if(!ValidateConnectableFuncs())
            {
                return PvPReadyDisableReason.TEMP;
            }
            if(AppAPI.IsLiveMaintenance)
            {
                return PvPReadyDisableReason.PVP_MAINTENANCE;
            }
            if(UserManager.Instance.Session.LiveServer == null)
            {
                return PvPReadyDisableReason.INVALID_LIVE_SERVER;
            }
            if(!FirstPlayHelper.Completed)
            {
                return PvPReadyDisableReason.FIRST_PLAY;
            }
            return PvPReadyDisableReason.OK;
        }

        /// <summary>
        /// PvP counts as disabled while the main scene or its root controller is missing. Otherwise
        /// it is disabled only when PvP battle notifications are off in the device settings and the
        /// selected tab is not the PvP battle tab; on that tab the setting does not matter.
        /// </summary>
        private static bool DisabledPvPSetting
        {
            get {
                if(MainScene.Instance == null || MainScene.Instance.RootController == null)
                {
                    return true;
                }
                if(!DeviceSetting.EnabledPvPBattleNotification &&
                   MainScene.Instance.RootController.SelectedTabContent != TabContent.PVP_BATTLE)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Veto delegates consulted by both validation chains; the list is static, so a
        /// registration stays until it is unregistered.
        /// </summary>
        private static List<Func<bool>> mConnectableFuncs = new List<Func<bool>>();
    }
}
