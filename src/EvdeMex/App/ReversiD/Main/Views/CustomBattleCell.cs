/*
 * Renders one list entry for a custom battle area. The constructor builds the asset and every
 * child view once. Update then pushes an ICustomBattleArea's name, tag, rules, entry counts,
 * schedule term, password lock, promoter status and time texts into those views, and lays them out
 * again. When sync is requested, a coroutine keeps refreshing the remaining-time text and the term
 * button's time bar against APIClock, and mSyncRestTimeTask holds at most one such coroutine.
 * Destroy releases the child views, returns the two TTF text fields to TTFCache and stops the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Models;
using DateTimeUtils = EvdeMex.App.ReversiD.Utils.DateTimeUtils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattleCell : AbstractCell, INavigationBarHeaderFrameDetail
    {
        private DropshadowTextView mTitleName_txt;

        private UsernameStatusView mUsernameStatus_mc;

        private RuleLabelView mRuleLabel_mc;

        private CustomBattleTagView mTag_mc;
        private CustomBattleEntryTextView mEntryTextView_mc;
        private CustomBattleTermButtonView mTermButton_mc;

        private MovieClip mBase_mc;
        private MovieClip mFooter_mc;

        private UnityTTFBitmapTextField mDuration_txt;
        private UnityTTFBitmapTextField mRestTime_txt;

        /// <summary>
        /// Handle of the running rest-time coroutine, or null when none runs; StartSyncRestTime and
        /// StopSyncRestTime keep at most one alive, and StopSyncRestTime resets it to null.
        /// </summary>
        private Coroutine mSyncRestTimeTask;

        /// <summary>
        /// Seconds between passes of SyncRestTime, so the remaining-time text and time bar can
        /// trail the clock by up to four seconds.
        /// </summary>
        private readonly float INTERVAL = 4;

        public CustomBattleCell()
        {
            AddChildren();
        }

        // 詳細用のヘッダーフレームを生成
        public DisplayObject CreateHeaderFrameBase()
        {
            var frame = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerHighFrame");
            AppDisplayObjectContainer.AsMovieClip(frame, "bottom_mc").y = 70;
            return frame;
        }

        // 詳細用のヘッダーフレームのオフセットY
        public float GetDetailOffsetY()
        {
            // A fixed value that does not depend on the cell's content or size.
            return 35;
        }

        public override Rect GetRect()
        {
            // Height runs from the asset origin to the bottom of footer_mc plus a 10-unit margin;
            // for example, a footer at y = 300 with height 60 gives 370. Children placed at
            // negative y, such as the tag at y = -25, fall outside this rect.
            return new Rect(
                0,
                0,
                mBase_mc.width,
                (mFooter_mc.y + mFooter_mc.height) + 10
            );
        }

        public override void Destroy()
        {
            mTitleName_txt.Destroy();
            mUsernameStatus_mc.Destroy();
            mRuleLabel_mc.Destroy();
            mTag_mc.Destroy();
            mTermButton_mc.Destroy();
            mEntryTextView_mc.Destroy();

            // These fields are handed back to TTFCache rather than destroyed, so nothing in this
            // cell may write to them afterwards.
            TTFCache.Cache(mDuration_txt);
            TTFCache.Cache(mRestTime_txt);
            // Stopping the coroutine here keeps SyncRestTime from writing into the text field that
            // was just returned to the cache.
            StopSyncRestTime();

            base.Destroy();
        }

        public void Update(double now, ICustomBattleArea customBattleArea, bool isSyncRestTime = true)
        {
            // A positive bet coin selects header_mc frame 1; zero or less selects frame 2.
            var isCoin = customBattleArea.BetBattleCoin > 0;
            mTag_mc.Update(customBattleArea.IsBonus, customBattleArea.Tag);
            mRuleLabel_mc.Update(customBattleArea.EntryRule, customBattleArea.DeckRule, true);

            mTitleName_txt.Text = customBattleArea.Name;
            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "header_mc").gotoAndStop(isCoin ? 1 : 2);

            UpdateEntryNum(customBattleArea.CurrentUserNum, customBattleArea.NeedUserNum, customBattleArea.CapacityUserNum);

            // For a player who has already joined, the entry term is shown as preparation; every
            // other term and case passes through unchanged.
            var term = customBattleArea.CurrentScheduleTerm;
            if (term == BattleScheduleTerm.ENTRY && customBattleArea.IsJoined)
            {
                term = BattleScheduleTerm.PREPARATION;
            }

            mTermButton_mc.UpdateTerm(term);
            mTermButton_mc.UpdateTimeBar(now, customBattleArea.ToTime);

            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "lock_mc").visible = customBattleArea.ExistsPassword;

            mUsernameStatus_mc.Update(
                customBattleArea.Promoter.CupTitleId,
                customBattleArea.Promoter.LastHighestClassId,
                customBattleArea.Promoter.LastClassRankId,
                customBattleArea.Promoter.IsFriend,
                customBattleArea.Promoter.Username,
                customBattleArea.Promoter.IsOfficial,
                customBattleArea.Promoter.IsAmbassador
            );
            // Both texts are set once from the passed-in now, so they are correct even with sync
            // off; the coroutine only keeps the rest time moving after this.
            mDuration_txt.text = DateTimeUtils.CreateDurationText(customBattleArea.ToTime, BattleAreaHelper.GetBannerMessagePrefix(customBattleArea));
            mRestTime_txt.text = DateTimeUtils.RestTime(now, customBattleArea.ToTime);

            // Passing false stops any coroutine left from an earlier Update, so the rest time
            // stays frozen at the value just written.
            if (isSyncRestTime)
            {
                StartSyncRestTime(customBattleArea.ToTime);
            }
            else
            {
                StopSyncRestTime();
            }

            // Layout runs last because the rule label's x depends on its width, which the rule
            // update above may have changed.
            Layout();
        }

        public void UpdateEntryNum(int currentUserNum, int needUserNum, int capacityUserNum)
        {
            // The label switches to frame 2 once the needed count is reached; for example, 4 of 4
            // needed gives frame 2 and 3 of 4 stays on frame 1.
            var isEntry = currentUserNum >= needUserNum;
            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "entry_label_mc").gotoAndStop(isEntry ? 2 : 1);
            mEntryTextView_mc.Update(currentUserNum, needUserNum, capacityUserNum);
        }

        protected override void Layout()
        {
            // Right-aligns the rule label with a 22-unit gap from the base's right edge.
            mRuleLabel_mc.x = mBase_mc.width - mRuleLabel_mc.width - 22;
            base.Layout();
        }

        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleCell");
            // All timelines are stopped, so each sub-clip keeps its frame until code picks one
            // explicitly.
            asset.stopAll();
            AddAsset(asset);

            mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
            mFooter_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "footer_mc");

            // Later helpers add their views above earlier ones. AddEntryCount reads
            // entry_label_mc's position, and AddTermButton must run after the button exists so
            // that lock_mc ends up above it.
            AddHeader();
            AddHeaderText();
            AddTag();
            AddRuleLabel();
            AddEntryLabel();
            AddEntryCount();
            AddTermButton();
            AddUserStatus();

            AddDuration();
            AddRestTime();

            Layout();
        }

        private void AddHeader()
        {
            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "header_mc").gotoAndStop(1);
        }

        private void AddHeaderText()
        {
            var format = ReversidText.CreateFormat(
                    ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 46,
                    TextFieldAlign.LEFT, false, 1.2f);

            // The text box is 500 wide and three line heights tall, 138 for the size-46 font.
            mTitleName_txt = new DropshadowTextView(format, 500, format.size * 3, 0, 4);
            mAsset_mc.addChild(mTitleName_txt);

            mTitleName_txt.x = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "header_text_mc").x;
            mTitleName_txt.y = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "header_text_mc").y + 3;
        }

        private void AddTag()
        {
            mTag_mc = new CustomBattleTagView();
            mAsset_mc.addChild(mTag_mc);

            mTag_mc.x = 20;
            mTag_mc.y = -25;
        }

        private void AddRuleLabel()
        {
            mRuleLabel_mc = new RuleLabelView();
            mAsset_mc.addChild(mRuleLabel_mc);
            mRuleLabel_mc.y = -10;
        }

        private void AddEntryLabel()
        {
            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "entry_label_mc").gotoAndStop(1);
        }

        private void AddEntryCount()
        {
            mEntryTextView_mc = new CustomBattleEntryTextView();
            mAsset_mc.addChild(mEntryTextView_mc);
            // Placed immediately to the right of entry_label_mc, using its x plus its width, and
            // 10 units above entry_text_mc.
            mEntryTextView_mc.x = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "entry_label_mc").x + AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "entry_label_mc").width;
            mEntryTextView_mc.y = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "entry_text_mc").y - 10;
        }

        private void AddTermButton()
        {
            mTermButton_mc = new CustomBattleTermButtonView(AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "btn_mc"));
            mAsset_mc.addChild(mTermButton_mc);

            // Removing lock_mc and adding it again moves it to the top of the child list, so the
            // lock draws over the term button just added. It starts hidden until Update sees a
            // password.
            var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "lock_mc");
            mc.visible = false;
            mAsset_mc.removeChild(mc);
            mAsset_mc.addChild(mc);
        }

        private void AddUserStatus()
        {
            mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
            Scale(mUsernameStatus_mc, 0.99f);
            mUsernameStatus_mc.x = 1;
            mUsernameStatus_mc.y = 1;

            AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "status_mc").addChild(mUsernameStatus_mc);
        }

        private void AddDuration()
        {
            mDuration_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            // Duration and rest time share one row, 6 units above date_mc.
            mDuration_txt.y = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "date_mc").y - 6;
            mAsset_mc.addChild(mDuration_txt);
        }

        private void AddRestTime()
        {
            mRestTime_txt = CreateRestTimeText();
            mRestTime_txt.y = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "date_mc").y - 6;
            mAsset_mc.addChild(mRestTime_txt);
        }

        private void StartSyncRestTime(double toTime)
        {
            // Any earlier loop is stopped first, so repeated Update calls never leave two
            // coroutines writing the same fields.
            StopSyncRestTime();
            mSyncRestTimeTask = UnityUtils.StartCoroutine(SyncRestTime(toTime));
        }

        private void StopSyncRestTime()
        {
            if (mSyncRestTimeTask == null)
            {
                return;
            }

            UnityUtils.StopCoroutine(mSyncRestTimeTask);
            mSyncRestTimeTask = null;
        }

        private IEnumerator SyncRestTime(double toTime)
        {
            while (true)
            {
                // Reads APIClock on every pass instead of the now given to Update. The loop never
                // ends on its own once toTime passes; only StopSyncRestTime ends it.
                mRestTime_txt.text = DateTimeUtils.RestTime(APIClock.Instance.Now, toTime);
                mTermButton_mc.UpdateTimeBar(APIClock.Instance.Now, toTime);
                yield return new WaitForSeconds(INTERVAL);
            }
        }
    }
}
