/*
 * Builds the header of the versus-player top menu. It holds practice and class match buttons, an
 * optional custom battle button, an optional rotating campaign balloon, and guide and notification
 * icons. The constructor stores flags and callbacks, AddChildren builds everything, and then menu
 * highlight events are registered so CheckMenuHighlights can toggle highlights on the three
 * buttons. The owner calls Update to refresh the class match view and advance the balloon. Destroy
 * releases each child that exists and nulls it.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class VsPlayerTopViewHeader : AbstractVsTopView {
        readonly Action mPracticeBattleCallback;
        readonly Action mClassMatchCallback;
        readonly Action mCustomBattleCallback;
        UIShiftDownButton mPracticeBattleButton;
        UIShiftDownButton mClassMatchButton;
        UIShiftDownButton mCustomBattleButton;
        VsPlayerClassMatchButtonView mClassMatch_btn;
        RotationMessageListView mPvPCampaignBalloon_mc;
        bool mClassmatchNotificationEnabled;

        public VsPlayerTopViewHeader(double now, ISeasonReport classMatchSeason, ImmutableBonusListModel classMatchBonusList,
                                     List<String> pvpCampaignMessageList,
                                     bool classmatchNotificationEnabled,
                                     bool isCustomBattleVisible,
                                     Action practiceBattleCallback, Action classMatchCallback, Action customBattleCallback) {
            // This flag is set before AddChildren because AddChildren reads it to decide on the
            // notification icon.
            this.mClassmatchNotificationEnabled = classmatchNotificationEnabled;
            mPracticeBattleCallback = practiceBattleCallback;
            mClassMatchCallback = classMatchCallback;
            mCustomBattleCallback = customBattleCallback;
            AddChildren(now, classMatchSeason, classMatchBonusList, pvpCampaignMessageList, isCustomBattleVisible);
            // Registration comes after AddChildren, so the buttons exist when highlights are
            // checked.
            RegisterMenuHighlightEvent();
        }

        public override void Destroy() {
            if(mClassMatch_btn != null) {
                mClassMatch_btn.Destroy();
                mClassMatch_btn = null;
            }
            if(mClassMatchButton != null) {
                mClassMatchButton.Destroy();
                mClassMatchButton = null;
            }
            if(mPracticeBattleButton != null) {
                mPracticeBattleButton.Destroy();
                mPracticeBattleButton = null;
            }
            if(mCustomBattleButton != null) {
                mCustomBattleButton.Destroy();
                mCustomBattleButton = null;
            }
            if(mPvPCampaignBalloon_mc != null) {
                mPvPCampaignBalloon_mc.Destroy();
                mPvPCampaignBalloon_mc = null;
            }
            base.Destroy();
        }

        public void Update() {
            // The class match view is always created in AddChildren. The balloon exists only when
            // campaign messages were given.
            mClassMatch_btn.Update();
            if(mPvPCampaignBalloon_mc != null) {
                mPvPCampaignBalloon_mc.AnimateNextMessage();
            }
        }

        /// <summary>
        /// True only when a non-null, non-empty message list was passed to the constructor.
        /// </summary>
        public Boolean IsDisplayCampainBaloon() {
            return mPvPCampaignBalloon_mc != null;
        }

        protected override void Layout() {
            base.Layout();
        }

        protected override void CheckMenuHighlights() {
            UpdateHighlightButtonAt(mClassMatchButton, MenuHighlightScheduler.PvPClassMatchEnabled);
            UpdateHighlightButtonAt(mPracticeBattleButton, MenuHighlightScheduler.PvPPracticeBattleEnabled);
            UpdateHighlightButtonAt(mCustomBattleButton, MenuHighlightScheduler.PvPCustomBattleEnabled);
        }

        void AddChildren(double now, ISeasonReport classMatchSeason, ImmutableBonusListModel classMatchBonusList, List<String> pvpCampaignMessageList, Boolean isCustomBattleVisible) {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "VsPlayerTopViewHeader");
            AddAsset(asset);
            // The taller frame (724 rather than 528) leaves room for the custom battle row.
            // Inserting it at index 0 draws it behind every other clip in the asset.
            var frameHeight = isCustomBattleVisible ? 724 : 528;
            var frame = new StitchedFrameView(frameHeight, ColorUtils.HexToColor(0x890f0f), StitchedFrameView.WidthType.FULL);
            mAsset_mc.addChildAt(frame, 0);

            MovieClip practice_btn = mAsset_mc.AsMovieClip("practice_btn");
            mPracticeBattleButton = UIShiftDownButton.Create(practice_btn, (button) => {
                mPracticeBattleCallback();
            });
            MovieClip classMatch_btn = mAsset_mc.AsMovieClip("classMatch_btn");
            mClassMatch_btn = new VsPlayerClassMatchButtonView(classMatch_btn, now, classMatchSeason, classMatchBonusList);
            mAsset_mc.addChild(mClassMatch_btn);

            // The button wraps the class match view rather than the raw clip, so the view's own
            // content moves with the press effect.
            mClassMatchButton = UIShiftDownButton.Create(mClassMatch_btn, (button) => {
                mClassMatchCallback.Invoke();
            });

            MovieClip customBattle_btn = mAsset_mc.AsMovieClip("customBattle_btn");
            // When hidden, the clip stays in the asset but is invisible and has no button, so
            // Destroy skips it.
            if (isCustomBattleVisible) {
                mCustomBattleButton = UIShiftDownButton.Create(customBattle_btn, (button) => {
                    mCustomBattleCallback();
                });
            } else {
                mCustomBattleButton = null;
                customBattle_btn.visible = false;
            }
            
            AddPvPCampaignBalloon(pvpCampaignMessageList);

                // At most one guide icon is added: when both statuses are required, the practice
                // button gets it and class match does not.
                if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE)) {
                AddLiliaIconToButton(mPracticeBattleButton.Asset, 32.0f);
            } else if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH)) {
                AddLiliaIconToButton(mClassMatchButton.Asset, 37.0f);
            }

            // The notification icon is separate from the guide icon, so class match can show both.
            if(mClassmatchNotificationEnabled) {
                base.AddNotificationIconToButton(mClassMatchButton.Asset, -21.0f, 4.0f);
            }
        }

        void AddPvPCampaignBalloon(List<String> pvpCampaignMessageList) {
            // A null or empty list adds no balloon and leaves the asset where it is. Otherwise the
            // balloon goes on this container at x 0, and the asset is moved down 84 to sit below
            // it.
            if (pvpCampaignMessageList != null && pvpCampaignMessageList.Count > 0) {
                mPvPCampaignBalloon_mc = RotationMessageListView.CreateCampaignBalloon();
                addChild(mPvPCampaignBalloon_mc);
                mPvPCampaignBalloon_mc.x = 0;
                mPvPCampaignBalloon_mc.Update(pvpCampaignMessageList);
                mAsset_mc.y = 84;
            }
        }
    }
}
