/*
 * Builds the main navigation panel with six missions, each keyed by a status bit and bound to a
 * named clip in the panel asset. Showing the panel refreshes every mission's completed or
 * uncompleted state from LiliaNavHelper. ShowNormal highlights the current active mission once the
 * show tween ends. ShowWhenCompletedAt first resets one mission to uncompleted so its completion
 * animation can play after the show, then highlights and calls the end callback.
 * ShowWhenAllCompleted chains a sliding overlay with a mission button onto that sequence, and the
 * try callback reaches the owner at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class LiliaNavMainPanelView : AbstractLiliaNavPanelView {

        /// <summary>
        /// Set to null by DestroyMissions, which makes a second Destroy return early.
        /// </summary>
        private Dictionary<LiliaStatusBit, LiliaNavMainPanelViewMission> mMissions;
        /// <summary>
        /// Stays null until the all-complete overlay is added, so Destroy checks it before
        /// releasing.
        /// </summary>
        private UIShiftDownButton mMissionButton;
        /// <summary>
        /// Try clears this after its first call, so only one try request from any mission reaches
        /// the owner.
        /// </summary>
        private Action<LiliaStatusBit> mTryCallback;
        private Action mMissionCallback;

        public LiliaNavMainPanelView(Action<LiliaStatusBit> tryCallback, Action missionCallback, Action okCallback)
            : base(okCallback)
        {
            mTryCallback = tryCallback;
            mMissionCallback = missionCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            DestroyMissions();
            if(mMissionButton != null) {
                mMissionButton.Destroy();
                mMissionButton = null;
            }

            mTryCallback = null;
            mMissionCallback = null;
            
            base.Destroy();
        }

        public void ShowNormal()
        {
            // CheckAllMissions runs right after the show tween starts, so states are set before
            // any tween frame; the highlight is layered on top when the tween completes.
            Show().OnComplete(() => { HighlightActiveMission(); });
            CheckAllMissions();
        }

        public void ShowWhenCompletedAt(LiliaStatusBit completedBit, Action endCallback = null)
        {
            CheckAllMissions();
            // The indexer throws KeyNotFoundException for a bit that is not one of the six
            // registered in AddMissionViews.
            var targetMission_mc = mMissions[completedBit];
            // CheckAllMissions has just marked this mission complete, and it is reverted so the
            // panel first shows it unfinished; StartCompleteAnimation then flips it back with the
            // badge animation.
            targetMission_mc.Uncomplete();

            Show().OnComplete(() => {
                // 達成済みのミッションをアニメーションさせる
                targetMission_mc.StartCompleteAnimation(() => {
                    HighlightActiveMission();
                    if (endCallback != null)
                        endCallback();
                });
            });
        }

        public void ShowWhenAllCompleted(LiliaStatusBit completedBit)
        {
            ShowWhenCompletedAt(completedBit, () => {
                // Runs only after the completed mission's badge animation and the highlight have
                // finished.
                StartAllCompleteAnimation();
            });
        }

        //
        // Protected methods
        //
        protected override void Layout()
        {
            base.Layout();
        }


        //
        // Private methods
        //
        private void AddChildren()
        {
            // The asset must be in place before AddMissionViews, which looks up each mission clip
            // by name inside mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "LiliaNavMainPanelView"));

            AddMissionViews();
            AddOKButton();
        }

        private void AddMissionViews()
        {
            mMissions = new Dictionary<LiliaStatusBit, LiliaNavMainPanelViewMission>();
            AddMissionView(LiliaStatusBit.LILIA_GACHA, "gacha_btn");
            AddMissionView(LiliaStatusBit.QUICK_BATTLE, "quickBattle_btn");
            AddMissionView(LiliaStatusBit.QUEST, "quest_btn");
            AddMissionView(LiliaStatusBit.POWER_UP, "powerUp_btn");
            AddMissionView(LiliaStatusBit.DAIRY_COLOSSEUM, "colosseum_btn");
            AddMissionView(LiliaStatusBit.CLASSMATCH, "classMatch_btn");
        }

        private LiliaNavMainPanelViewMission AddMissionView(LiliaStatusBit bit, string name)
        {
            var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, name);
            // The closure captures this mission's bit, so a tap reports which mission was tried.
            var view = new LiliaNavMainPanelViewMission(mc, bit, () => {
                Try(bit);
            });
            mAsset_mc.addChild(view);

            // Indexer assignment means registering the same bit twice would replace the earlier
            // view instead of throwing.
            mMissions[bit] = view;

            return view;
        }

        private void CheckAllMissions()
        {
            foreach (var bit in mMissions.Keys) {
                CheckMissionAt(bit);
            }
        }

        private void CheckMissionAt(LiliaStatusBit bit)
        {
            var view = mMissions[bit];
            bool isCompleted = LiliaNavHelper.IsCompletedAt(bit);
            if (isCompleted) {
                view.Complete();
            } else {
                view.Uncomplete();
            }
        }

        private void HighlightActiveMission()
        {
            // UNKNOWN means there is nothing to highlight; any other bit must be one of the
            // registered six or the lookup throws.
            var targetBit = LiliaNavHelper.GetCurrentActiveBit();
            if (targetBit == LiliaStatusBit.UNKNOWN)
                return;

            var mission = mMissions[targetBit];
            mission.Highlight();
        }

        private void DestroyMissions()
        {
            if (mMissions == null)
                return;

            foreach (var mission in mMissions.Values) {
                mission.Destroy();
            }
            mMissions = null;
        }

        private void StartAllCompleteAnimation()
        {
            AddMissionAllCompletedView();
        }

        private void AddMissionAllCompletedView()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "MissionAllCompleted");
            mAsset_mc.addChild(mc);
            // The overlay starts hidden at y 280 and slides up to y 250 with 0.3 s timings,
            // becoming visible and playing its sound only when the tween actually starts.
            mc.x = 15f;
            mc.y = 280f;
            mc.visible = false;

            MoveTo(mc, mc.x, 250f, 0.3f, 0.3f, false, "easeOutExpo").OnStart(() => {
                mc.visible = true;
                AudioManager.PlayAudioEvent("sfx_sys069_s");
            });

            MovieClip btnMC = AppDisplayObjectContainer.AsMovieClip(mc, "mission_btn");
            // The button's callback reads mMissionCallback at tap time, so it does nothing after
            // Destroy has cleared it.
            mMissionButton = new UIShiftDownButton(btnMC, (sender) => {
                if (mMissionCallback != null)
                    mMissionCallback();
            });
        }

        private void Try(LiliaStatusBit statusBit = LiliaStatusBit.UNKNOWN) {
            if (mTryCallback != null) {
                mTryCallback(statusBit);
                // Cleared after the first call, so later taps on any mission are ignored.
                mTryCallback = null;
            }
        }
    }
}
