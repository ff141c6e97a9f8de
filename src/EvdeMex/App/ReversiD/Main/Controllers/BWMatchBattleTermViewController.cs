/*
 * Shows the battle-term page of a black-and-white team match, with a team gauge, the player's own
 * results and a footer that starts a battle. On appearing it locks the scene, loads the match SWF
 * bundle, refreshes the area model, unlocks, and rebuilds its views. The footer is created as a
 * side effect of measuring the scroll area, and the result view is built inside the term clip
 * during content creation. RemoveViews tears down both before the base clears the rest, so each
 * rebuild starts without leftovers. Tapping the footer re-checks the schedule and stamina before
 * starting the match.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class BWMatchBattleTermViewController : AbstractBWMatchTermViewController
    {
        private BWMatchVSGaugeView mGaugeView_mc;
        private BWMatchYourResultViewBattleTerm mYourResultView_mc;
        private BattleStartFooterView mFooter_mc;

        public BWMatchBattleTermViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo) : base(container, BattleScheduleTerm.BATTLE, bwMatchInfo)
        {
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        /// <summary>
        /// Runs two steps in order: the bundle load must finish before the callback builds views
        /// from its clips. Views are removed and re-added inside the callback so that a repeated
        /// Appear replaces the previous set.
        /// </summary>
        protected void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            RunAppearTask(new IEnumerator[2] {
                LoadSwfBundles(LinkageSWF.BWMATCH, mCustomSwfName),
                Routine.Func(delegate {
                    UpdateBattleAreaModel();
                    MainScene.Instance.Unlock();
                    RemoveViews();
                    AddViews();
                })
            });
        }

        protected override void AddViews()
        {
            // The base first removes this screen's views (the footer too); the footer is added
            // where the scroll area height is read from it (GetScrollAreaHeight).
            base.AddViews();
        }

        protected override void RemoveViews()
        {
            // Footer and result view are removed before base.RemoveViews, while their parents are
            // still in place for the removeChild calls.
            RemoveFooter();
            RemoveYourResultView();
            base.RemoveViews();
        }

        /// <summary>
        /// Adds the footer and subtracts its height from the content height. For example, a content
        /// height of 800 and a footer BaseHeight of 120 leave a 680-tall scroll area. Each call
        /// adds a new footer, so it relies on RemoveViews having cleared the previous one.
        /// </summary>
        protected override float GetScrollAreaHeight()
        {
            AddFooter();
            return mContentRect.height - mFooter_mc.BaseHeight;
        }

        protected override AppDisplayObjectContainer CreateContent()
        {
            AppDisplayObjectContainer appDisplayObjectContainer = base.CreateContent();
            // The term view clip hosts both the gauge and the "your_result" placeholder, so it
            // must be created before those views are attached to it.
            MovieClip termView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BattleTermView");
            AddGaugeView(termView_mc);
            AddYourResultView(termView_mc);
            appDisplayObjectContainer.addChild(termView_mc);
            return appDisplayObjectContainer;
        }

        private void AddFooter()
        {
            // Stamina is read once, when the footer is built, and passed to Update with a second
            // value of 0.
            int battleStaminaNow = BattleAreaHelper.GetBattleStaminaNow(mArea);
            mFooter_mc = new BattleStartFooterView(delegate {
                CheckCanPlayBattle();
            }, isStaminaTextVisible: false);
            mFooter_mc.Update(battleStaminaNow, 0);
            mView_mc.addChild(mFooter_mc);
        }

        private void RemoveFooter()
        {
            // The null check makes removal safe to call before any footer exists or twice in a
            // row.
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        private void AddYourResultView(MovieClip termView_mc)
        {
            MovieClip movieClip = termView_mc.getChildByName("your_result") as MovieClip;
            BWMatchTeam team = mBWMatchInfo.BattleArea.Team;
            // Only team B takes the black team's name; every other team value falls through to the
            // white team's name.
            string teamName = (team == BWMatchTeam.B) ? mBWMatchInfo.BlackTeamName : mBWMatchInfo.WhiteTeamName;
            mYourResultView_mc = new BWMatchYourResultViewBattleTerm(movieClip, team, teamName);
            termView_mc.addChild(mYourResultView_mc);
            // Tapping a today's reward thumbnail opens a card detail only when that reward carries
            // a card; other rewards do nothing.
            mYourResultView_mc.SetToday(mBWMatchInfo.TodayWinCount, mBWMatchInfo.BattleArea.Rewards, delegate (RewardThumbnail thumb) {
                var card = thumb.Reward.Card;
                if (card != null)
                {
                    PresentOthersCardDetail(card.CopyAsMutableCardModel());
                }
            });
            mYourResultView_mc.SetTotal(mBWMatchInfo.BattleArea.WinCount, mBWMatchInfo.ResultRewardNeedWinCounts);
        }

        private void RemoveYourResultView()
        {
            if (mYourResultView_mc != null)
            {
                mYourResultView_mc.Destroy();
                // The view is removed from its own parent, which is the term clip rather than
                // mView_mc.
                mYourResultView_mc.parent.removeChild(mYourResultView_mc);
                mYourResultView_mc = null;
            }
        }

        private void CheckCanPlayBattle()
        {
            // The schedule is looked up again at tap time, so a screen left open after the battle
            // term ends still raises an alert instead of starting a match.
            ImmutableBattleScheduleModel scheduleNow = BattleAreaHelper.GetScheduleNow(mBWMatchInfo.BattleArea);
            if (scheduleNow == null)
            {
                // With no current schedule, the area is treated as inactive and a
                // deactivated-event alert names it.
                AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mBWMatchInfo.BattleArea.Name);
            }
            else if (scheduleNow.Term != BattleScheduleTerm.BATTLE)
            {
                // The alert gets the current term and its end time, so it can say which term is
                // running and until when.
                AlertsFactory.CreateOutOfBattleScheduleTerm(CameraHelper.AlertLayer, mBWMatchInfo.BattleArea.Name, scheduleNow.Term, scheduleNow.ToTime);
            }
            else
            {
                int battleStaminaNow = BattleAreaHelper.GetBattleStaminaNow(mBWMatchInfo.BattleArea);
                // The base overload decides from the current stamina. A reason of NONE proceeds to
                // match preparation, and any other reason goes to ConnectPvP instead.
                CheckCanPlayBattle(battleStaminaNow, delegate (BattleDisableReason newReason) {
                    if (newReason == BattleDisableReason.NONE)
                    {
                        StartReady();
                    }
                    else
                    {
                        ConnectPvP();
                    }
                });
            }
        }

        private void StartReady()
        {
            // The ready info carries the player's team together with the area, and that object is
            // all PvPReadyHelper receives to start the match.
            BWMatchAreaModel area = mBWMatchInfo.BattleArea;
            BWMatchReadyInfoModel readyInfo = new BWMatchReadyInfoModel(area.Team, area);
            PvPReadyHelper.StartBWMatch(readyInfo);
        }
    }
}
