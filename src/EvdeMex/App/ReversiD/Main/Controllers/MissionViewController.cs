/*
 * Drives the mission screen by loading the mission SWF bundle, fetching the mission list from the
 * server and building a MissionView whose tab, mission, card and change events call back into this
 * controller. The fetched MutableMissionTypeListModel is the shared state: each handler sends a
 * mission API request, applies the server result to that model and then redraws the view through
 * Reload. Reward, change and link requests lock the main scene first, and their success handlers
 * or OnAPIError unlock it. Closing the screen runs the dismiss callback at most once, passing the
 * chosen mission or null together with the current total badge count.
 */
using System;
using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class MissionViewController : AppViewController
    {
        /// <summary>
        /// Read together with mFirstTabName only when the view is built, to choose the opening tab
        /// through MissionHelper.GetStartDisplayMissionType.
        /// </summary>
        private bool mForceDisplay;

        private string mFirstTabName;

        /// <summary>
        /// Set to null after its first call in Dismiss, so any later dismissal does nothing.
        /// </summary>
        private Action<IMission, int> mDismissCallback;

        /// <summary>
        /// Null until RetrieveMissionList succeeds; GetTotalBadge reports -1 in that state, and the
        /// view handlers assume it has been loaded.
        /// </summary>
        private MutableMissionTypeListModel mMissionTypeList;

        /// <summary>
        /// Null whenever no view is attached, which is what lets RemoveMissionView be called
        /// repeatedly from Disappear, Destroy and AddMissionView.
        /// </summary>
        private MissionView mMissionView_mc;

        public MissionViewController(DisplayObjectContainer container, bool forceDisplay, string firstTabName, Action<IMission, int> dismissCallback)
            : base(container)
        {
            Content = Content.MISSION;
            Title = "任務";
            mForceDisplay = forceDisplay;
            mFirstTabName = firstTabName;
            mDismissCallback = dismissCallback;
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PINK;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.MISSION;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Every appearance reloads the bundle and refetches the list, because Disappear
            // discards the view.
            StartAppearTask();
        }

        public override bool PreferredNavigationBarShadowHidden()
        {
            return true;
        }

        public override void Disappear(bool animated)
        {
            // The appear task is stopped before the view is removed, since the task's last step
            // adds a view.
            StopAppearTask();
            RemoveMissionView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveMissionView();
            base.Destroy();
        }

        public int GetTotalBadge()
        {
            // -1 marks a list that has not loaded yet, so a caller can tell that apart from a real
            // count of zero.
            int total = (mMissionTypeList == null) ? -1 : mMissionTypeList.GetTotalBadge();
            return total;
        }

        protected override bool ContentNavigationBarShadowRequired()
        {
            return true;
        }

        private void StartAppearTask()
        {
            // The lock stays on until the task's final step unlocks it, or OnAPIError does if the
            // fetch fails.
            MainScene.Instance.Lock(true);
            StopAppearTask();
            // The steps run in order: bundle load, list fetch, then unlock and build the view, so
            // the view never sees a null list.
            RunAppearTask(LoadSwfBundles(LinkageSWF.MISSION),
                          RetrieveMissionList(),
                          Routine.Func(() => {
                              MainScene.Instance.Unlock();
                              AddMissionView();
                          }));
        }

        private IEnumerator RetrieveMissionList()
        {
            // The callback clears this flag to end the loop below. On an error it stays true and
            // the coroutine keeps yielding, and OnAPIError stops the task instead.
            bool waiting = true;
            var api = new MissionListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, list) => {
                waiting = false;
                mMissionTypeList = list;
                // Availability is recomputed against the server clock, and the beginner
                // notification stays required while any beginner mission is unfinished.
                mMissionTypeList.UpdateAvailableMissions(APIClock.Instance.Now);
                var notif = LocalNotification<MissionBeginnerNotification>.Instance;
                notif.Required = !mMissionTypeList.IsAllBeginnerMissionsCompleted();
            }, (sender, apiError) => {
                OnAPIError(apiError);
            });
            api.Send();
            while (waiting)
            {
                yield return null;
            }
        }

        private void AddMissionView()
        {
            // Removing any existing view first keeps repeated builds from stacking views.
            RemoveMissionView();
            mMissionView_mc = new MissionView(mMissionTypeList,
                                              (beforeIndex, currentIndex) => {
                                                  SelectTab(beforeIndex, currentIndex);
                                              },
                                              () => { Dismiss(null); },
                                              (mission) => { SelectMission(mission); },
                                              (card) => { PresentOthersCardDetail(card.CopyAsMutableCardModel()); },
                                              (mission) => { SelectChangeMission(mission); });
            mView_mc.addChild(mMissionView_mc);
            // Passing -1 as the before index tells SelectTab that there is no previous tab to mark
            // as read.
            MissionType firstMissionType = MissionHelper.GetStartDisplayMissionType(mForceDisplay, mMissionTypeList, mFirstTabName);
            SelectTab(-1, (int)firstMissionType);
        }

        private void RemoveMissionView()
        {
            if (mMissionView_mc != null)
            {
                mMissionView_mc.Destroy();
                mView_mc.removeChild(mMissionView_mc);
                mMissionView_mc = null;
            }
        }

        private void Dismiss(IMission selectedMission)
        {
            if (mDismissCallback != null)
            {
                // The badge total is read before the callback is cleared, so the receiver gets the
                // count as of closing.
                mDismissCallback(selectedMission, GetTotalBadge());
                mDismissCallback = null;
            }
        }

        private void Reload(bool scrollToTop = false)
        {
            // Index 0 is treated as the beginner tab. Once every beginner mission is done, the
            // screen moves on to index 1 and turns the beginner notification off; otherwise the
            // current tab just redraws.
            bool isBeginner = (mMissionView_mc.SelectedIndex == 0);
            if (isBeginner && mMissionTypeList.IsAllBeginnerMissionsCompleted())
            {
                SelectTab(mMissionView_mc.SelectedIndex, mMissionView_mc.SelectedIndex + 1);
                var notif = LocalNotification<MissionBeginnerNotification>.Instance;
                notif.Required = false;
            }
            else
            {
                mMissionView_mc.Reload(scrollToTop);
            }
        }

        private void SelectTab(int beforeIndex, int currentIndex)
        {
            // Display new contents.
            if (beforeIndex >= 0)
            {
                // Leaving a tab that still holds new missions marks them read, so its new state is
                // dropped only after the user has seen it.
                MissionType beforeMissonType = MissionHelper.GetMissionTypeByIndex(beforeIndex);
                MutableMissionTypeModel beforeContent = mMissionTypeList.GetMissionType(beforeMissonType);
                if (beforeContent.IsNew())
                {
                    beforeContent.ReadMissions();
                }
            }
            MissionType currentMissionType = MissionHelper.GetMissionTypeByIndex(currentIndex);
            MutableMissionTypeModel currentContent = mMissionTypeList.GetMissionType(currentMissionType);
            MissionHelper.SaveLastDisplayMissionType(currentMissionType);
            mMissionView_mc.Select(currentIndex);

            // Check mission content.
            if (currentContent.IsNew())
            {
                var api = new MissionCheckMissionAPI(UserManager.Instance.Session);
                api.Send(currentContent.Type);
            }
        }

        private void SelectMission(IMission mission)
        {
            // A mission outside its session shows the schedule alert whatever its status;
            // otherwise only PROGRESS and ACHIEVE missions do anything.
            if (mission.IsInSession(APIClock.Instance.Now) == false)
            {
                ShowOutOfScheduleAlert();
                return;
            }
            switch (mission.Status)
            {
                case MissionStatus.PROGRESS: MoveToMission(mission); break;
                case MissionStatus.ACHIEVE: ReceiveMissionReward(mission); break;
                default: break;
            }
        }

        private void MoveToMission(IMission mission)
        {
            if (mission.Link == null)
            {
                return;
            }
            // Links containing "link_to:" open externally after a server clear; any other link
            // closes the screen and jumps to in-app content.
            if (mission.Link.IndexOf("link_to:") >= 0)
            {
                MoveToLink(mission);
                return;
            }

            // Dismissing before the jump hands the mission to the dismiss callback.
            Dismiss(mission);

            MainSceneHelper.JumpToTabContent(mission.Link);
        }

        private void MoveToLink(IMission mission)
        {
            MainScene.Instance.Lock(true);
            var api = new MissionClearMissionAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, updatedMission) => {
                    MainScene.Instance.Unlock();
                    // The "link_to:" prefix length is cut off, so "link_to:page" yields "page",
                    // and then the session token is appended as a "session" parameter.
                    string url = mission.Link.Substring("link_to:".Length);
                    url = UrlUtils.Add(url, "session", UserManager.Instance.Session.Session);
                    Application.OpenURL(url);
                    // The cleared mission is applied locally and the list redrawn without
                    // scrolling.
                    mMissionTypeList.ClearMission(updatedMission);
                    Reload(false);
                },
                (sender, apiError) => {
                    OnAPIError(apiError);
                });
            api.Send(mission);
        }

        private void SelectChangeMission(IMission mission)
        {
            ConfirmChangeMission(mission);
        }

        private void ReceiveMissionReward(IMission mission)
        {
            MainScene.Instance.Lock(true);
            var api = new MissionReceiveRewardAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => {
                OnReceiveMissionRewardSuccess(mission, result);
            }, (sender, apiError) => {
                OnAPIError(apiError);
            });
            api.Send(mission);
        }

        private void OnReceiveMissionRewardSuccess(IMission source, ImmutableReceiveMissionRewardModel result)
        {
            MainScene.Instance.Unlock();
            // Rewards are merged into the user before the model update, and ReceiveReward's result
            // makes Reload scroll to the top for beginner missions.
            UserManager.Instance.MergeDistRewards(result.DistRewards, true);
            bool isBeginner = mMissionTypeList.ReceiveReward(source, result);
            Reload(isBeginner);
            var notif = LocalNotification<MissionRewardNotification>.Instance;
            // The reward notification stays required while any badge other than the total remains.
            notif.Required = (mMissionTypeList.GetBadgeExceptTotal() > 0);
            AlertsFactory.CreateReceiveMissionReward(CameraHelper.AlertLayer, source.Reward.DetailName);
        }

        private void ConfirmChangeMission(IMission source)
        {
            AlertsFactory.CreateComfirmChangeMission(CameraHelper.AlertLayer, (sender, index) => {
                // Only a positive answer triggers the change request; cancelling leaves the
                // mission as it was.
                if (sender.IsSelectPositive)
                {
                    ChangeMission(source);
                }
            });
        }

        private void ChangeMission(IMission source)
        {
            MainScene.Instance.Lock(true);
            var api = new MissionChangeMissionAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, newMission) => {
                OnChangeMissionSuccess(source, newMission);
            }, (sender, apiError) => {
                OnAPIError(apiError);
            });
            api.Send(source);
        }

        private void OnChangeMissionSuccess(IMission targetMission, MutableMissionModel newMission)
        {
            MainScene.Instance.Unlock();
            // The server's replacement mission takes the old mission's place in the model before
            // redraw.
            mMissionTypeList.ChangeMission(targetMission, newMission);
            Reload(false);
        }

        private void OnAPIError(APIError apiError)
        {
            MainScene.Instance.Unlock();
            StopAppearTask();
            // A mission that went out of schedule gets the schedule alert; any other error shows a
            // generic alert whose close button dismisses the whole screen.
            if (apiError.Status == APIStatus.ERRORS_MISSION_OUTOFSCHEDULE)
            {
                ShowOutOfScheduleAlert();
            }
            else
            {
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
                    Dismiss(null);
                }, "關閉");
            }
        }

        private void ShowOutOfScheduleAlert()
        {
            // Closing the alert rebuilds the screen through Disappear and Appear, which refetches
            // the mission list.
            AlertsFactory.CreateMissionOutOfSchedule(CameraHelper.AlertLayer, (alert, index) => {
                Disappear(true);
                Appear(true);
            });
        }
    }
}
