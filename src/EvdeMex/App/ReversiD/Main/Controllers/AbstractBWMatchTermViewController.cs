namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using UnityEngine;

    /// <summary>
    /// Common base for the team match (white against black) screens; one subclass per schedule
    /// phase, chosen by Create. It lays the term content out in a scroll area below the header and
    /// holds the team gauge shared by the phases.
    /// </summary>
    public abstract class AbstractBWMatchTermViewController : AbstractBattleDetailViewController
    {
        protected BattleScheduleTerm mTerm;
        protected BWMatchInfoModel mBWMatchInfo;
        // The event's own pack, holding the team pieces and banners.
        protected string[] mCustomSwfName;

        protected Rect mContentRect;
        protected AppDisplayObjectContainer mContent_mc;

        private ScrollView mScrollView_mc;
        private BWMatchVSGaugeView mGaugeView_mc;

        public AbstractBWMatchTermViewController(
            DisplayObjectContainer container, BattleScheduleTerm term, BWMatchInfoModel bwMatchInfo) :
                base(container, Content.PVP_BWMATCH, bwMatchInfo.BattleArea)
        {
            mTerm = term;
            mBWMatchInfo = bwMatchInfo;
            mCustomSwfName = new string[] { "bwmatch", BattleAreaHelper.GetBannerBundleId(bwMatchInfo.BattleArea) };
        }

        /// <summary>
        /// Chooses the screen for the current phase of the match. Phases without a screen give
        /// null. The banner area tapped names the event's own pack when it has one.
        /// </summary>
        public static AbstractBWMatchTermViewController Create(
            DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo, BWMatchAreaModel bannerArea)
        {
            ImmutableBattleScheduleModel scheduleNow =
                BattleAreaHelper.GetScheduleNow(bwMatchInfo.BattleArea);
            if (scheduleNow == null)
            {
                return null;
            }

            AbstractBWMatchTermViewController vc = null;
            switch (scheduleNow.Term)
            {
                case BattleScheduleTerm.BATTLE:
                case BattleScheduleTerm.TRUCE:
                    // A player with no team yet enters one first (in the battle term).
                    vc = (scheduleNow.Term == BattleScheduleTerm.BATTLE && bwMatchInfo.BattleArea.Team == BWMatchTeam.UNKNOWN)
                        ? (AbstractBWMatchTermViewController)new BWMatchBattleTermEntryViewController(container, bwMatchInfo)
                        : new BWMatchBattleTermViewController(container, bwMatchInfo);
                    break;
                case BattleScheduleTerm.TOTALIZATION:
                    vc = new BWMatchTotalizationTermViewController(container, bwMatchInfo);
                    break;
                case BattleScheduleTerm.RESULT:
                    vc = new BWMatchResultTermViewController(container, bwMatchInfo);
                    break;
            }

            if (vc != null && bannerArea != null)
            {
                vc.mCustomSwfName = new string[] { "bwmatch", BattleAreaHelper.GetBannerBundleId(bannerArea) };
            }
            return vc;
        }

        public override void Appear(bool animated, Content destinationContent =
            Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            AudioUtils.PlayBGM("mus017");

            AddNavigationBarRightItemDescription(mBWMatchInfo.BattleArea.DescriptionURL);
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }

        // ---------------------------------------------------------------------
        // Protected methods
        // ---------------------------------------------------------------------

        protected override void AddViews()
        {
            base.AddViews();
            mContentRect = GetContentRect();
            AddScrollView();
        }

        protected override void RemoveViews()
        {
            RemoveScrollView();
            base.RemoveViews();
        }

        /// <summary>
        /// Height of the scroll area; phases with a footer take its height off.
        /// </summary>
        protected virtual float GetScrollAreaHeight()
        {
            return mContentRect.height;
        }

        protected virtual float GetScrollPaddingTop()
        {
            return 20f;
        }

        protected virtual float GetScrollPaddingBottom()
        {
            return 40f;
        }

        /// <summary>
        /// The content laid out at the design width of 1024; the scroll area scales it to the
        /// content width.
        /// </summary>
        protected virtual AppDisplayObjectContainer CreateContent()
        {
            return new AppDisplayObjectContainer();
        }

        /// <summary>
        /// Puts the team gauge into the "gauge" holder of the term view: leaders, win totals, the
        /// player's side, the ranking button and the leader buttons listing each team's friends.
        /// </summary>
        protected void AddGaugeView(MovieClip termView_mc)
        {
            RemoveGaugeView();

            MovieClip gauge_mc = termView_mc.getChildByName("gauge") as MovieClip;
            mGaugeView_mc = new BWMatchVSGaugeView(gauge_mc, mCustomSwfName);
            termView_mc.addChild(mGaugeView_mc);
            mGaugeView_mc.SetLeaders(mBWMatchInfo.WhiteLeader, mBWMatchInfo.BlackLeader);
            mGaugeView_mc.SetWinCounts(mBWMatchInfo.WhiteWinCount, mBWMatchInfo.BlackWinCount);
            mGaugeView_mc.SetTeam(mBWMatchInfo.BattleArea.Team);
            mGaugeView_mc.SetEntryCallback(() =>
            {
                PushRankingViewController();
            });
            mGaugeView_mc.SetLeaderCallback((BWMatchTeam team) =>
            {
                PushFriendListViewController(team);
            });
        }

        protected void PushRankingViewController()
        {
            var vc = new BWMatchRankingViewController(mContainer_mc, mBWMatchInfo, 0);
            NavigationController.PushViewController(vc);
        }

        protected void PushFriendListViewController(BWMatchTeam team)
        {
            var vc = new BWMatchFriendListViewController(mContainer_mc, mBWMatchInfo.BattleArea.Id, team);
            NavigationController.PushViewController(vc);
        }

        // ---------------------------------------------------------------------
        // Private methods
        // ---------------------------------------------------------------------

        private void AddScrollView()
        {
            RemoveScrollView();

            float resizedScale = mContentRect.width / 1024f;
            mScrollView_mc = new ScrollView(mContentRect.width, GetScrollAreaHeight(),
                GetScrollPaddingTop() * resizedScale, GetScrollPaddingBottom() * resizedScale);
            mView_mc.addChildAt(mScrollView_mc, 0);
            mScrollView_mc.x = mContentRect.x;
            mScrollView_mc.y = mContentRect.y;

            mContent_mc = CreateContent();
            mContent_mc.scaleX = mContent_mc.scaleY = resizedScale;
            mScrollView_mc.AddItem(mContent_mc);
            mContent_mc.x = (mContentRect.width - mContent_mc.width) * 0.5f;
            mScrollView_mc.ContentSize = new Vector2(mContentRect.width, mContent_mc.y + mContent_mc.height);
            mScrollView_mc.ScrollBarHidden = true;
        }

        private void RemoveGaugeView()
        {
            if (mGaugeView_mc != null)
            {
                mGaugeView_mc.Destroy();
                if (mGaugeView_mc.parent != null)
                {
                    mGaugeView_mc.parent.removeChild(mGaugeView_mc);
                }
                mGaugeView_mc = null;
            }
        }

        private void RemoveScrollView()
        {
            RemoveGaugeView();
            if (mContent_mc != null)
            {
                mContent_mc.Destroy();
                mContent_mc = null;
            }
            if (mScrollView_mc != null)
            {
                mScrollView_mc.Destroy();
                mView_mc.removeChild(mScrollView_mc);
                mScrollView_mc = null;
            }
        }
    }
}
