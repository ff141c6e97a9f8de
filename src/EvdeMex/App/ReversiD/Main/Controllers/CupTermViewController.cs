/*
 * Builds the cup event screen for whichever schedule term is current. Create reads the area's
 * schedule for now and picks a controller subclass by its term. The abstract base plays the cup
 * BGM, adds the description button, and shares deck editing, ranking navigation and term view
 * removal. The battle and preparation controllers lock the scene and load the CUP bundle, then
 * refresh the area and unlock before adding their term view and wiring its buttons. The battle
 * controller's start check goes through schedule, daily limit, truce and term rules, then the
 * stamina-based check.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using Routine = EvdeMex.App.ReversiD.Utils.Routine;
    using System;
    using UnityEngine;

    public abstract class AbstractCupTermViewController : AbstractBattleDetailViewController
    {
        /// <summary>
        /// Term set by the subclass constructor and forwarded to the ranking controller.
        /// </summary>
        protected BattleScheduleTerm mTerm;
        protected CupInfoModel mCupInfo;
        /// <summary>
        /// Term view shared by the subclasses. It is null when none is attached, which
        /// RemoveCupView checks before cleanup.
        /// </summary>
        protected AbstractCupTermView mCupTermView_mc;

        public AbstractCupTermViewController(
            DisplayObjectContainer container, BattleScheduleTerm term, CupInfoModel cupInfo) :
                base(container, Content.PVP_CUP, cupInfo.BattleArea)
        {
            mTerm = term;
            mCupInfo = cupInfo;
        }

        /// <summary>
        /// Maps the current schedule term to a controller. For example, a TRUCE schedule yields a
        /// CupBattleTermViewController, the same as BATTLE.
        /// </summary>
        public static AbstractCupTermViewController Create(
            DisplayObjectContainer container, CupInfoModel cupInfo)
        {
            ImmutableBattleScheduleModel scheduleNow =
                BattleAreaHelper.GetScheduleNow(cupInfo.BattleArea);
            AbstractCupTermViewController vc = null;

            // A term not listed in these cases leaves vc null, and Create then returns null.
            switch (scheduleNow.Term)
            {
                case BattleScheduleTerm.PREPARATION:
                    vc = new CupPreparationTermViewController(container, cupInfo);
                    break;
                case BattleScheduleTerm.BATTLE:
                case BattleScheduleTerm.TRUCE:
                    vc = new CupBattleTermViewController(container, cupInfo);
                    break;
                case BattleScheduleTerm.TOTALIZATION:
                    vc = new CupTotalizationTermViewController(container, cupInfo);       
                    break;
                case BattleScheduleTerm.RESULT:
                    vc = new CupResultTermViewController(container, cupInfo);
                    break;
            }

            return vc;
        }

        /// <summary>
        /// 画面遷移後のビューコントローラの呼び出しのイベント処理ハンドラ.
        /// </summary>
        /// <param name="animated">アニメーションを伴うかどうか</param>
        /// <param name="destinationContent">遷移先のコンテンツの種類</param>
        /// <param name="navigationOptions">ナビゲーションオプション</param>
        public override void Appear(bool animated, Content destinationContent =
            Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // The same BGM track plays for every cup term, before the description button is added.
            AudioUtils.PlayBGM("mus017");

            AddNavigationBarRightItemDescription(mCupInfo.BattleArea.DescriptionURL);
        }

        // ---------------------------------------------------------------------
        // Protected methods
        // ---------------------------------------------------------------------

        protected void PresentModalEditDeckView(int targetDeckNo = 0)
        {
            // 「バトル不可」 or 「トーナメント時間前」
            if (!BattleAreaHelper.EditableDeckTerm(mArea))
            {
                // When the deck can't be edited in this term, an alert is shown and the current
                // views stay in place.
                AlertsFactory.CreateCantEditEventDeck(CameraHelper.AlertLayer);
                return;
            }

            // Views are removed before the modal opens and rebuilt in its completion handler, so
            // the term view is built again after any deck change.
            RemoveViews();
            PresentEventDeckModalNavigationController(
                DeckType.CUP,
                targetDeckNo,
                PvPReadyType.CP,
                mCupInfo.BattleArea,
                true,
                true,
                (sender) =>
                {
                    AddViews();
                }
            );
        }

        protected void PushRankingViewController()
        {
            // The ranking controller gets the same container, this controller's term and the cup's
            // battle area.
            var vc = new CupRankingViewController(
                mContainer_mc, mTerm, mCupInfo.BattleArea);
            NavigationController.PushViewController(vc);
        }

        protected void RemoveCupView()
        {
            if (mCupTermView_mc != null)
            {
                // The term view is destroyed and detached from mView_mc, and the field is cleared
                // so a repeat call does nothing.
                mCupTermView_mc.Destroy();
                mView_mc.removeChild(mCupTermView_mc);
                mCupTermView_mc = null;
            }
        }

        protected override void AddViews()
        {
            base.AddViews();
        }

        protected override void RemoveViews()
        {
            // The base views are removed first, then the cup term view.
            base.RemoveViews();
            RemoveCupView();
        }
    }

    public class CupBattleTermViewController : AbstractCupTermViewController
    {
        /// <summary>
        /// False until the first AddCupTermView. It makes only the first term view built by this
        /// controller receive true in StartAnimation.
        /// </summary>
        private bool mStarted = false;

        /// <summary>
        /// The term is fixed to BATTLE even when Create picks this class for a TRUCE schedule, so
        /// mTerm and the ranking screen see BATTLE.
        /// </summary>
        public CupBattleTermViewController(
            DisplayObjectContainer container, CupInfoModel cupInfo) : 
                base(container, BattleScheduleTerm.BATTLE, cupInfo)
        { }

        public override void Appear(bool animated, Content destinationContent =
            Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// 表示時の処理タスクを開始します.
        /// </summary>
        protected void StartAppearTask()
        {
            // The scene stays locked while the CUP bundle loads and is unlocked in the final step,
            // just before the views are added.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CUP),
                Routine.Func(() =>
            {
                UpdateBattleAreaModel();
                MainScene.Instance.Unlock();
                AddViews();
            }));
        }

        protected override void AddViews()
        {
            base.AddViews();

            AddCupTermView();
        }

        protected override void RemoveViews()
        {
            base.RemoveViews();
        }

        // ---------------------------------------------------------------------

        private void AddCupTermView()
        {
            Rect contentRect = GetContentRect();

            // The title id shown in the view comes from the cup's progress in this battle area.
            CupTitleId titleId = BattleAreaHelper.GetProgressCupTitleId(mCupInfo.BattleArea);
            mCupTermView_mc = new CupBattleTermView(contentRect, titleId, mCupInfo);

            // For count-limited cups, a balloon shows three things: the day count since the first
            // battle term, today's remaining battles and the current term.
            if (mCupInfo.IsCountLimited)
            {
                int battleCount = mCupInfo.BattleArea.ScheduleList.GetViaDaysFromFirstBattleTerm(APIClock.Instance.Now);
                int battleRestCount = mCupInfo.GetTodayBattleRestCount();
                ImmutableBattleScheduleModel scheduleNow =
                    BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);
                (mCupTermView_mc as CupBattleTermView).ShowBattleCountBaloon(battleCount, battleRestCount, scheduleNow.Term);
            }

            // The four buttons are wired to deck editing, the battle start check, the description
            // page and the top-100 ranking.
            mCupTermView_mc.SetDeckCallback(() =>
            {
                PresentModalEditDeckView();
            });

            mCupTermView_mc.SetStartBattleCallback(() =>
            {
                CheckCanPlayBattle();
            });

            mCupTermView_mc.SetDetailCallback(() =>
            {
                PresentDescription(mCupInfo.BattleArea.DescriptionURL);
            });

            mCupTermView_mc.SetTop100Callback(() =>
            {
                PushRankingViewController();
            });

            mView_mc.addChild(mCupTermView_mc);
            // StartAnimation gets true only on the first call. After the deck editor rebuilds the
            // views, it gets false.
            mCupTermView_mc.StartAnimation(!mStarted);
            mStarted = true;
        }

        private void CheckCanPlayBattle()
        {
            ImmutableBattleScheduleModel scheduleNow =
                BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);

            // 1. チェック: バトル時期か
            if (scheduleNow == null)
            {
                // A null schedule means no term is active now, so an alert names the area and no
                // battle starts.
                AlertsFactory.CreateDeactiveEvent(
                    CameraHelper.AlertLayer,
                    mCupInfo.BattleArea.Name);
                return;
            }

            // 2. チェック: すでに連戦上限数分戦っていないか
            if (mCupInfo.IsReachTodayBattleLimitCount())
            {
                // With today's limit reached, the alert depends on the next day's first battle
                // term. If there is none, the alert gives the start time of the result term.
                // Otherwise it gives the number of days since the first battle term and the next
                // day's start time.
                ImmutableBattleScheduleModel nextDayFirstTerm =
                    BattleAreaHelper.GetNextDayFirstBattleTermSchedule(mCupInfo.BattleArea);
                if (nextDayFirstTerm == null)
                {
                    ImmutableBattleScheduleModel resultTerm =
                        BattleAreaHelper.GetTargetTermSchedule(mCupInfo.BattleArea, BattleScheduleTerm.RESULT);
                    string resultTermDateString =
                        DateTimeUtils.Format24LongFromUnixTime(resultTerm.FromTime);

                    AlertsFactory.CreateNoBattleAvailableTerm(
                        CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, resultTermDateString);
                }
                else
                {
                    int days = mCupInfo.BattleArea.ScheduleList.GetViaDaysFromFirstBattleTerm(APIClock.Instance.Now);
                    string nextDayFirstTermDateString =
                        DateTimeUtils.Format24LongFromUnixTime(nextDayFirstTerm.FromTime);

                    AlertsFactory.CreateTodayBattleLimitTerm(
                        CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, days, nextDayFirstTermDateString);
                }

                return;
            }

            // 3. チェック: 休戦時間についているか
            if (scheduleNow.Term == BattleScheduleTerm.TRUCE)
            {
                // During a truce with a later battle schedule, an alert gives that schedule's
                // start time. With no later schedule, the truce falls through to the next check,
                // which alerts because TRUCE is not BATTLE.
                ImmutableBattleScheduleModel nextBattleSchedule = BattleAreaHelper.GetNextBattleSchedule(mCupInfo.BattleArea, scheduleNow);
                if (nextBattleSchedule != null)
                {
                    string nextSchedule =
                        DateTimeUtils.Format24LongFromUnixTime(nextBattleSchedule.FromTime);

                    AlertsFactory.CreateBattleScheduleTermTrunc(
                        CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, nextSchedule);
                    return;
                }
            }

            // 3. チェック: バトル時間か
            if (scheduleNow.Term != BattleScheduleTerm.BATTLE)
            {
                // Any term other than BATTLE gets an alert that carries the term and its end time.
                AlertsFactory.CreateOutOfBattleScheduleTerm(
                    CameraHelper.AlertLayer,
                    mCupInfo.BattleArea.Name, scheduleNow.Term, scheduleNow.ToTime);
                return;
            }

            int staminaNow = BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea);

            // 2. チェック: バトルをプレイ可能な状態か
            CheckCanPlayBattle(staminaNow, (newReason) =>
            {
                // NONE means nothing blocks play, so readiness starts. Any other reason leads to
                // ConnectPvP instead.
                if (newReason == BattleDisableReason.NONE)
                {
                    StartReady();
                    return;
                }

                ConnectPvP();
            });
        }

        private void StartReady()
        {
            // Starts cup PvP readiness from a ready-info model built on the cup's battle area.
            PvPReadyHelper.StartCup(new CupReadyInfoModel(mCupInfo.BattleArea));
        }
    }

    /// <summary>
    /// Controller for the preparation term. Only the deck and description buttons are wired here,
    /// with no battle start and no ranking button.
    /// </summary>
    public class CupPreparationTermViewController : AbstractCupTermViewController
    {
        public CupPreparationTermViewController(
            DisplayObjectContainer container, CupInfoModel cupInfo)
            : base(container, BattleScheduleTerm.PREPARATION, cupInfo)
        { }

        public override void Appear(bool animated, Content destinationContent =
            Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// 表示時の処理タスクを開始します.
        /// </summary>
        protected void StartAppearTask()
        {
            // Locks the scene, loads the CUP bundle, then refreshes the area, unlocks and adds the
            // views in the final step.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CUP),
                Routine.Func(() =>
            {
                UpdateBattleAreaModel();
                MainScene.Instance.Unlock();
                AddViews();
            }));
        }

        protected override void AddViews()
        {
            base.AddViews();

            AddCupTermView();
        }

        private void AddCupTermView()
        {
            Rect contentRect = GetContentRect();
            // Unlike the battle term, the preparation view gets no title id and no battle count
            // balloon.
            mCupTermView_mc = new CupPreparationTermView(contentRect, mCupInfo);

            mCupTermView_mc.SetDeckCallback(() =>
            {
                PresentModalEditDeckView();
            });

            mCupTermView_mc.SetDetailCallback(() =>
            {
                PresentDescription(mCupInfo.BattleArea.DescriptionURL);
            });

            mView_mc.addChild(mCupTermView_mc);
        }
    }
}
