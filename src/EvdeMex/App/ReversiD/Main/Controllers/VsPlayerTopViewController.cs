 /*
  * Drives the player-versus-player top screen. On appear it locks the scene and passes several
  * steps to RunAppearTask: loading SWF bundles, requesting PvP status, loading the player model
  * once, and finally CompleteAppearTask. CompleteAppearTask then does one of three things: pushes
  * a requested destination screen, opens a battle given in the navigation options, or builds the
  * battle list. When it builds the list, it adds a maintenance overlay when required and can
  * scroll to the daily colosseum entry. A tapped battle area passes an entry-rule check and is
  * then routed by battle type; cup and BW match areas re-check the current schedule before and
  * after fetching their info. API failures unlock the scene and show an alert whose close button
  * pops navigation.
  */
 using System;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class VsPlayerTopViewController : AbstractBattleListViewController, ISwipableViewController
	{
		/// <summary>
		/// Snapshot of APIClock taken in GetActiveBattleAreaList; the header and the custom battle
		/// cutoff both read this one value.
		/// </summary>
		private double mDisplayTime = 0;
		/// <summary>
		/// Filled by RetrieveVsData and kept across appearances, so later appearances skip the
		/// fetch.
		/// </summary>
		private VsPlayerModel mVsPlayerModel = null;
		private ImmutableBonusListModel mActiveClassMatchBonusList = null;

		/// <summary>
		/// Stays null until the status API answers; null counts as not in maintenance.
		/// </summary>
		private ImmutablePvPBattleStatusModel mPvPStatus = null;
		private VsPlayerTopViewHeader mHeader_mc = null;
		private MaintenanceView mMaintenanceView_mc = null;

		public VsPlayerTopViewController (DisplayObjectContainer container, MutableTopInfoModel topInfoModel)
			: base (container)
		{
			Content = Content.VS_PLAYER_TOP;

			Title = "逆轉戰鬥";
            mTopInfoModel = topInfoModel;
		}

		private bool IsPvPMaintenance { 
			get {
				return (mPvPStatus != null && mPvPStatus.IsMaintenance);
			}
		}

		#region [ ISwipableViewController ]
		public AppViewController CreateNextSwipeViewController ()
		{
			// A right swipe leads to the CPU top screen, which gets the same container and top
			// info model.
			return new VsCpuTopViewController (mContainer_mc, mTopInfoModel);
		}

		public GestureType GetUsableGestureType ()
		{
			return (GestureType.SWIPE_TO_RIGHT);
		}
		#endregion

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			StartAppearTask ();
		}

		public override void Disappear (bool animated)
		{
			// Removed on leaving; AddViews recreates the overlay on the next appearance if
			// maintenance still holds.
			RemoveMaintenanceView ();

			base.Disappear (animated);
		}

		public override void Destroy ()
		{

			base.Destroy ();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon ()
		{
			return NavigationBarTitleIcon.VS_PLAYER;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle ()
		{
			return NavigationBarStyle.RED;
		}

		#region [ Abstract ]
		protected override bool IsPvP {
			get {
				return (true);
			}
		}
		#endregion

		#region [ Virtual ]
		protected override void CompleteAppearTask ()
		{
			base.CompleteAppearTask ();

			// During maintenance RetrievePvPStatus has reset this to UNKNOWN, so deep links fall
			// through to the default branch.
			switch (mDestinationContent) {
			case Content.CLASS_MATCH_TOP:
				PushClassMatchTopViewController ();
				break;
			case Content.PRACTICE_BATTLE_TOP:
				PushPracticeBattleTopViewController (CurrentNavigationOptions);
				break;
			case Content.CUSTOM_BATTLE_ENTRY_TERM:
			case Content.CUSTOM_BATTLE_BATTLE_TERM:
			case Content.CUSTOM_BATTLE_TOP:
				PushCustomBattleViewController (mDestinationContent);
				break;
			default:
				// Battle detail
				if (CurrentNavigationOptions.BattleId != null) {
					NavigateBattleDetailIfPossible (CurrentNavigationOptions.BattleId, CurrentNavigationOptions);
				} else {
					AddViews ();
				}
				break;
			}
		}

        protected override void AddViews()
        {
            base.AddViews();
            // The overlay is added after the base list views, and the scroll runs once the list
            // exists.
            AddMaintenanceViewIfRequired();
            ScrollToDiaryColosseumIfRequried();
		}

		/// <summary>
		/// Static, so the flag is shared by every instance for the life of the process. Once a
		/// Lilia-driven scroll has happened, later appearances skip it, but CD navigation still
		/// scrolls.
		/// </summary>
		private static bool AUTO_SCROLLED_FOR_LILIA_DIARY_COLOSSEUM = false;

		/**
		 * デイリー絡みのナビゲーションの場合、
		 * デイリーが表示されるまでスクロールする。
		 */
		private void ScrollToDiaryColosseumIfRequried()
		{
			// Scrolls for explicit CD navigation every time, and for a Lilia icon request only
			// once.
			var requiresScroll = (CurrentNavigationOptions.BattleEventType == BattleEventType.CD
				|| ShouldScrollDairyColosseumForLiliaNav());

			if (requiresScroll) {
				AUTO_SCROLLED_FOR_LILIA_DIARY_COLOSSEUM = true;
				var index = GetEventBattleTypeIndex(BattleEventType.CD);
				ScrollToIndex(index);
			}
		}

		private bool ShouldScrollDairyColosseumForLiliaNav()
		{
			// Set by ScrollToDiaryColosseumIfRequried when it scrolls, which blocks any repeat.
			if (AUTO_SCROLLED_FOR_LILIA_DIARY_COLOSSEUM) {
				return false;
			}
			return LiliaNavHelper.RequiredLiliaIconAt (LiliaStatusBit.DAIRY_COLOSSEUM);
		}

		protected override AppDisplayObjectContainer CreateListHeaderView ()
		{
			List<string> pvpCampaignMessageList = mVsPlayerModel.GetPvPCampaignMessageList ();
			// Custom battle is enabled once the snapshot reaches the start time. For example, with
			// a start time of 1000, a display time of 999 is disabled and 1000 is enabled.
			bool isEnabledCustomBattle = (StaticData.Instance.CustomBattleFromTime <= mDisplayTime);
			mHeader_mc = new VsPlayerTopViewHeader (mDisplayTime, mVsPlayerModel.ClassMatchInfo.Status.SeasonReport, mActiveClassMatchBonusList, pvpCampaignMessageList, mVsPlayerModel.ClassMatchInfo.NotificationEnabled, isEnabledCustomBattle, 
				()=> PushPracticeBattleTopViewController(), () => PushClassMatchTopViewController (), () => PushCustomBattleViewController(Content.UNKNOWN));

			if (mTopInfoModel != null) {
				// Reports a campaign only for a non-null, non-empty message list.
				mTopInfoModel.ChangeExistsPvPCampaign (pvpCampaignMessageList != null && pvpCampaignMessageList.Count > 0);
			}
			return (mHeader_mc);
		}

		protected override List<BattleAreaModel> GetActiveBattleAreaList ()
		{
			// The time is captured first so that the bonus list and the header use the same
			// instant.
			mDisplayTime = APIClock.Instance.Now;

			mVsPlayerModel.UpdateAll ();
			mActiveClassMatchBonusList = mVsPlayerModel.ClassMatchInfo.ClassMatchBonus.CreateNewList (mDisplayTime);

			return(mVsPlayerModel.GetEventListInSession<BattleAreaModel> ());
		}

		protected override void UpdateCell(BattleAreaCell cell)
        {
			base.UpdateCell (cell);

			// Only daily colosseum cells recompute the Lilia icon.
			if (cell.TargetArea.IsDairyColosseum) {
				cell.LiliaIconEnabled = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM);
			}

			// The flag icon shows only while the Lilia icon is off, so the two never appear
			// together.
			cell.SetFlagIconVisibility(!cell.LiliaIconEnabled);
        }

		protected override void UpdateTimmingSync ()
		{
			base.UpdateTimmingSync ();

			// mHeader_mc is assigned in CreateListHeaderView.
			mHeader_mc.Update ();
		}

		protected override void NavigateBattleDetail (BattleAreaModel battleArea, INavigationOptions navigationOptions = null)
		{
			// Entryrule
			CheckEntryRule (battleArea, (isEntry) => {
				if (isEntry) {
					PushBattleDetailViewController (battleArea, navigationOptions);
				} else {
					// A deep-link path skips AddViews. When the entry is refused, the list is
					// built here so the screen is not left empty.
					if (!ExistListView ()) {
						AddViews ();
					}
				}
			});
		}
		#endregion

		private void StartAppearTask ()
		{
			MainScene.Instance.Lock (true);
			// mDestinationContent and CurrentNavigationOptions may be changed by RetrievePvPStatus
			// before CompleteAppearTask reads them.
			RunAppearTask (LoadSwfBundles (LinkageSWF.BATTLE_COMMON, LinkageSWF.PVP_READY), RetrievePvPStatus (), RetrieveVsData (), Routine.Func (CompleteAppearTask));
		}

		private IEnumerator RetrievePvPStatus ()
		{
			bool retrieving = true;
			PvPBattleStatusAPI api = new PvPBattleStatusAPI ();
			// Only success clears the flag. On error the loop keeps yielding while the alert
			// handles navigation.
			api.RegisterCallback ((sender, status) => {
				mPvPStatus = status;
				retrieving = false;
			}, 
				(sender, apiError) => {
				OnAPIError (apiError, true);
			});
			api.Send ();

			while (retrieving) {
				yield return null;
			}

			// In maintenance, dropping the navigation makes CompleteAppearTask build the list with
			// the overlay.
			if (IsPvPMaintenance) {
				CurrentNavigationOptions = null;
                mDestinationContent = Content.UNKNOWN;
            }
		}

        private IEnumerator RetrieveVsData()
        {
            // A model already loaded is reused.
            if (mVsPlayerModel != null)
            {
                yield break;
            }

            VsPlayerAPICache apiCache = new VsPlayerAPICache();
            // The cache is destroyed in both callbacks.
            apiCache.Retrieve(vsPlayer =>
            {
                mVsPlayerModel = vsPlayer;
                apiCache.Destroy();
            }, apiError =>
            {
                OnAPIError(apiError, true);
                apiCache.Destroy();
            });

            // Ends only when success sets the model. An error leaves it null, so the loop keeps
            // waiting.
            while (mVsPlayerModel == null)
            {
                yield return null;
            }
        }

		private void AddMaintenanceViewIfRequired ()
		{
			// Outside maintenance, any earlier overlay is removed, so the overlay disappears once
			// maintenance ends.
			if (!IsPvPMaintenance) {
				RemoveMaintenanceView ();
				return;
			}

			// Never adds a second overlay.
			if (mMaintenanceView_mc != null) {
				return;
			}

			mMaintenanceView_mc = new MaintenanceView (mPvPStatus.MaintenanceMessage, "＜玩家對戰 維修中＞", 800f);
			mView_mc.addChild (mMaintenanceView_mc);
			// Sized to the list view's content area.
			mMaintenanceView_mc.SetContentRect(GetListViewContentRect(), true);
		}

		private void RemoveMaintenanceView ()
		{
			if (mMaintenanceView_mc != null) {
				mMaintenanceView_mc.Destroy ();
				mMaintenanceView_mc = null;
			}
		}
		#region [ Push ]
		private void PushClassMatchTopViewController()
		{
			AppViewController top = new ClassMatchTopViewController(mContainer_mc);
            NavigationController.PushViewController(top, Content.UNKNOWN);
		}

		private void PushCustomBattleViewController (Content destinationContent)
		{
			AppViewController top = new CustomBattleTopViewController(mContainer_mc);
			NavigationController.PushViewController(top, destinationContent);
		}

		private void PushPracticeBattleTopViewController(INavigationOptions options = null)
		{
			AppViewController top = new PracticeBattleTopViewController(mContainer_mc, mVsPlayerModel);
			NavigationController.PushViewController(top, Content.UNKNOWN, options);
		}

		private void PushColosseumViewController(BattleAreaModel area, INavigationOptions navigationOptions = null)
		{
			AppViewController top = new ColosseumViewController(mContainer_mc, mVsPlayerModel, area);
            NavigationController.PushViewController(top, Content.UNKNOWN, navigationOptions);
		}

        private void CheckCupSchedule(BattleAreaModel area)
        {
			// A null schedule means the area has no active period now, so an alert is shown
			// instead of a request.
			ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow (area);
            if (schedule == null)
            {
                ShowDeactiveAlert(area);
                return;
            }

            RetrieveCupInfo();
        }

        private void RetrieveCupInfo()
        {
            // The lock holds until the reply arrives. Success unlocks before pushing; failure
            // unlocks through OnAPIError.
            MainScene.Instance.Lock(true);

            CupInfoAPI api = new CupInfoAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, cupInfo) =>
            {
                MainScene.Instance.Unlock();
                PushCupTermViewController(cupInfo);
            }, (sender, apiError) =>
            {
                OnAPIError(apiError, true);
            });
            api.Send();
        }

        private void PushCupTermViewController(CupInfoModel cupInfo)
        {
			// Re-checked against the area returned by the server.
			ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow (cupInfo.BattleArea);
            if (schedule == null)
            {
                ShowDeactiveAlert(cupInfo.BattleArea);
                return;
            }

            AbstractCupTermViewController term = AbstractCupTermViewController.Create(mContainer_mc, cupInfo);
            if (term != null)
            {
                NavigationController.PushViewController(term);
            }
        }

		private void CheckBWMatchSchedule (BWMatchAreaModel bwMatchArea)
		{
			ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow (bwMatchArea);
			if (schedule == null) {
				ShowDeactiveAlert (bwMatchArea);
				return;
			}

			// cache level
			bool useCache = (schedule.Term == BattleScheduleTerm.BATTLE && bwMatchArea.Team == BWMatchTeam.UNKNOWN);
			RetrieveBWMatchInfo (bwMatchArea, useCache);
		}

		private void RetrieveBWMatchInfo(BWMatchAreaModel area, bool useCache)
		{
			MainScene.Instance.Lock(true);
			if (useCache) {
				// The cache is keyed by area id and destroyed after either callback.
				BWMatchInfoAPICache apiCache = new BWMatchInfoAPICache(area.Id);
				apiCache.Retrieve (bwMatchInfo => {
					MainScene.Instance.Unlock();
					PushBWMatchTermViewController(bwMatchInfo, area);
					apiCache.Destroy();	
				}, apiError => {
					OnAPIError(apiError, true);		
					apiCache.Destroy();
				});
			}
			else {
				BWMatchInfoAPI api = new BWMatchInfoAPI (UserManager.Instance.Session);
				api.RegisterCallback ((sender, bwmatchInfo) => {
					MainScene.Instance.Unlock ();
					PushBWMatchTermViewController(bwmatchInfo, area);
				}, (sender, apiError) => {
					OnAPIError (apiError, true);
				});
				api.Send (area.Id);
			}
		
		}

		private void PushBWMatchTermViewController(BWMatchInfoModel info, BWMatchAreaModel bannerArea)
		{
			// The schedule is checked on the area from the reply, while bannerArea goes unchanged
			// to Create.
			ImmutableBattleScheduleModel schedule = BattleAreaHelper.GetScheduleNow (info.BattleArea);
			if (schedule == null) {
				ShowDeactiveAlert (info.BattleArea);
				return;
			}

			// Create may return null, and then nothing is pushed.
			AbstractBWMatchTermViewController term = AbstractBWMatchTermViewController.Create (mContainer_mc, info, bannerArea);
			if (term != null) {
				NavigationController.PushViewController (term);
			}
		}
#endregion

		#region [ Alert ]
		private void ShowDeactiveAlert(BattleAreaModel eventArea)
		{
			AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, eventArea.Name);
		}
		#endregion

		#region [ APIError ]
		/// <summary>
		/// Unlocks first so the alert can be used. isPop controls whether closing pops this screen;
		/// every caller here passes true.
		/// </summary>
		private void OnAPIError(APIError apiError, bool isPop = true)
		{
			MainScene.Instance.Unlock();

			AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, apiError, (alert, index) => {
				// A class-undecided error clears the TOP_INFO cache entry and pops to the root
				// screen instead of popping one screen.
				if (apiError.Status == APIStatus.ERRORS_BATTLE_CLASSUNDECIDED) {
					APICacheTable.Unset("TOP_INFO");	// 3-1:ランクエントリー後に発生するバグ再現防止
					NavigationController.PopToTopViewController(Content.UNKNOWN);
				} else if (isPop) {
					NavigationController.PopViewController();
				}

			}, "關閉");
		}
		#endregion

		/**
		 * Common
		 */
		private void PushBattleDetailViewController(BattleAreaModel battleArea, INavigationOptions navigationOptions)
		{
			// Battle types other than these three do nothing on tap.
			switch (battleArea.BattleType) {
			case BattleType.COLOSSEUM:
				PushColosseumViewController (battleArea, navigationOptions);
				break;
			case BattleType.CUP:
				CheckCupSchedule (battleArea);
				break;
			case BattleType.BWMATCH:
				CheckBWMatchSchedule (battleArea as BWMatchAreaModel);
				break;
			default:
				break;
			}
		}
	}
}
