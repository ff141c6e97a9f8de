/*
 * Shows the result term of a black-and-white team match. Once the match SWF assets are loaded and
 * any pending result messages are dismissed, it rebuilds the term view. That view holds a winner
 * banner, a gauge and, when the player is on a team, a panel comparing the player's win count with
 * the win counts needed for rewards. Appear starts one appear task, passing three steps in this
 * order: asset loading, the wait on the message screen, then a final step that refreshes the area
 * model, unlocks the scene and swaps the views.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Common.Models;
    using Routine = EvdeMex.App.ReversiD.Utils.Routine;
    using System.Collections;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;

    public class BWMatchResultTermViewController : AbstractBWMatchTermViewController
    {
        /// <summary>
        /// Panel for the player's own team result. It stays null when the player has no team or
        /// after removal, and RemoveYourResultView relies on that null to skip cleanup.
        /// </summary>
        private BWMatchYourResultViewResultTerm mYourResultView_mc;

        public BWMatchResultTermViewController(
            DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo)
            : base(container, BattleScheduleTerm.RESULT, bwMatchInfo)
        {
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        /// <summary>
        /// 表示時の処理タスクを開始します.
        /// </summary>
        protected void StartAppearTask()
        {
            // The scene is locked before the task starts and unlocked only in its final step, so
            // input stays blocked while assets load and result messages are pending.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.BWMATCH, mCustomSwfName),
                PresentBWMatchResultDisplayIfExists(),
                Routine.Func(() =>
            {
                UpdateBattleAreaModel();
                MainScene.Instance.Unlock();
                // Removing before adding lets this step run again without leaving a second result
                // panel attached.
                RemoveViews();
                AddViews();
            }));
        }

        protected override void AddViews()
        {
            base.AddViews();
        }

        protected override void RemoveViews()
        {
            RemoveYourResultView();
            base.RemoveViews();
        }

        protected override AppDisplayObjectContainer CreateContent()
        {
            var contentModel = base.CreateContent();
            var termView_mc = LinkageSWF.CreateMovieClip(
                LinkageSWF.BWMATCH, "ResultTermView");

            // 白黒枠線の黒枠
            var frame_mc = LinkageSWF.CreateMovieClip(
                mCustomSwfName,
                "Banner_" + mBWMatchInfo.WinTeam.ToString()) as MovieClip;

            // 白黒枠線の白枠を追加
            if (frame_mc == null)
            {
                // When the custom SWF has no banner for the winning team, a white rectangle takes
                // its place, 10 units tall and fully transparent. The term view still gets a child
                // in that slot, but nothing shows.
                frame_mc = LinkageSWF.CreateMovieClip(
                    LinkageSWF.EMBED_ASSETS,
                    "WhiteRectangle") as MovieClip;
                frame_mc.height = 10f;
                frame_mc.alpha = 0;
            }
            termView_mc.addChild(frame_mc);

            AddGaugeView(termView_mc);
            // AddYourResultView looks up the "your_result" holder inside termView_mc, so the term
            // view must be the one created from the BWMATCH bundle.
            AddYourResultView(termView_mc);

            contentModel.addChild(termView_mc);
            return contentModel;
        }

        private void AddYourResultView(MovieClip termView_mc)
        {
            var holder_mc = termView_mc.getChildByName("your_result") as MovieClip;

            var myTeam = mBWMatchInfo.BattleArea.Team;
            // A player on no team gets the holder hidden and no panel, which leaves
            // mYourResultView_mc null.
            if (myTeam == BWMatchTeam.NOTHING)
            {
                holder_mc.visible = false;
                return;
            }
            // Team B maps to the black team's name, and any other team value takes the white
            // team's name.
            var teamName = (myTeam == BWMatchTeam.B) ?
                mBWMatchInfo.BlackTeamName : mBWMatchInfo.WhiteTeamName;

            mYourResultView_mc = new BWMatchYourResultViewResultTerm(holder_mc, myTeam, teamName);
            termView_mc.addChild(mYourResultView_mc);
            mYourResultView_mc.SetTotal(
                mBWMatchInfo.BattleArea.WinCount, mBWMatchInfo.ResultRewardNeedWinCounts);
        }

        private void RemoveYourResultView()
        {
            if (mYourResultView_mc != null)
            {
                // The panel is destroyed before it is detached, and the field is cleared so a
                // second call does nothing.
                mYourResultView_mc.Destroy();
                mYourResultView_mc.parent.removeChild(mYourResultView_mc);
                mYourResultView_mc = null;
            }
        }

        private IEnumerator PresentBWMatchResultDisplayIfExists()
        {
            ResultMessageListModel messageList = mBWMatchInfo.ResultMessageList;
            // A missing or empty message list skips the message screen, so the task moves straight
            // to its next step.
            if (messageList == null || messageList.IsEmptyMessage)
            {
                yield break;
            }

            bool wating = true;
            ResultMessagesViewController.Create(messageList, (Content toContent) =>
            {
                // Clearing the list on dismissal keeps these messages from showing again on a
                // later Appear. Relocking keeps the scene locked until the final appear step
                // unlocks it.
                mBWMatchInfo.ClearResultMessageList();
                MainScene.Instance.Lock(true);
                wating = false;
            });

            // Yielding null each frame holds the appear task here until the dismissal callback
            // clears the flag.
            while (wating)
            {
                yield return null;
            }
        }
    }
}
