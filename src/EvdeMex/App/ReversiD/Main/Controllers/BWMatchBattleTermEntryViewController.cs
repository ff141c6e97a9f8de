/*
 * Loads the event's SWF bundles while the scene is locked, then rebuilds the entry view from
 * mBWMatchInfo, which shows each team's reward, deck rule and friends. Choosing a team sends a
 * join request. On success the team and its deck type are written into the battle area, and a
 * battle-term controller replaces this one. Every Lock here is matched by an Unlock in the next
 * step or in a request callback.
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
    /// <summary>
    /// Battle-term screen of the team event for a player with no team yet: the entry view with
    /// each team's reward, deck rule and friends. The team chosen is joined (/bwmatch/join) and
    /// the battle-term screen of that team takes this one's place.
    /// </summary>
    public class BWMatchBattleTermEntryViewController : AbstractBWMatchTermViewController
    {
        private BWMatchBattleTermEntryView mEntryView_mc;

        public BWMatchBattleTermEntryViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo) : base(container, BattleScheduleTerm.BATTLE, bwMatchInfo)
        {
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // The scene stays locked until the bundles have loaded; the second routine step
            // unlocks it.
            MainScene.Instance.Lock(true);
            RunAppearTask(new IEnumerator[2] {
                // The deck rule's labels are drawn with the select menu's icons.
                LoadSwfBundles(LinkageSWF.BWMATCH, mCustomSwfName, LinkageSWF.COMMON_SELECT_MENU),
                Routine.Func(delegate {
                    MainScene.Instance.Unlock();
                    // The old views are removed before new ones are added, so a repeated Appear
                    // does not stack two entry views.
                    RemoveViews();
                    AddViews();
                })
            });
        }

        protected override void RemoveViews()
        {
            // The null check lets RemoveViews run safely before any view exists, or twice.
            if (mEntryView_mc != null)
            {
                mEntryView_mc.Destroy();
                mEntryView_mc = null;
            }
            base.RemoveViews();
        }

        protected override AppDisplayObjectContainer CreateContent()
        {
            AppDisplayObjectContainer content = base.CreateContent();
            // One deck-cost cap from the battle area's rule is shown for both teams.
            int maxCost = mBWMatchInfo.BattleArea.DeckRule.DeckCost;
            mEntryView_mc = new BWMatchBattleTermEntryView(mCustomSwfName);
            mEntryView_mc.SetWhiteTeamInfo(mBWMatchInfo.WhiteMainReward, maxCost, mBWMatchInfo.WhiteDeckType,
                mBWMatchInfo.WhiteFriendList, mBWMatchInfo.WhiteFriendCount, () => PushFriendListViewController(BWMatchTeam.W));
            mEntryView_mc.SetBlackTeamDetail(mBWMatchInfo.BlackMainReward, maxCost, mBWMatchInfo.BlackDeckType,
                mBWMatchInfo.BlackFriendList, mBWMatchInfo.BlackFriendCount, () => PushFriendListViewController(BWMatchTeam.B));
            // The entry view calls Join with the team whose button was pressed.
            mEntryView_mc.SetEntryCallback(Join);
            content.addChild(mEntryView_mc);
            return content;
        }

        private void Join(BWMatchTeam team)
        {
            // The scene is locked while the request runs; both the success and the error callback
            // unlock it.
            MainScene.Instance.Lock(true);
            var api = new BWMatchJoinAPI(UserManager.Instance.Session);
            api.RegisterCallback(sender => {
                MainScene.Instance.Unlock();
                // The local model records the team and that team's deck type, so the next
                // controller already sees the player as a member.
                mBWMatchInfo.BattleArea.SetTeam(team, team == BWMatchTeam.W ? mBWMatchInfo.WhiteDeckType : mBWMatchInfo.BlackDeckType);
                // The new controller is swapped in rather than pushed, so going back does not
                // return to this entry screen.
                NavigationController.SwapNavigationController(new BWMatchBattleTermViewController(mContainer_mc, mBWMatchInfo));
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
            });
            // Callbacks are registered before Send so that no response can be missed.
            api.Send(mBWMatchInfo.BattleArea.Id, team);
        }
    }
}
