/*
 * Runs the battle tab's navigation stack. The constructor starts the home music, Appear pushes
 * BattleTopViewController as the root only when the stack is empty, and Destroy unloads all
 * materials before the base teardown. GetSelectedTabLiliaNavIconRequired decides whether the
 * selected tab shows the Lilia icon from the status bits and the controllers now on the stack.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class BattleNavigationController : AppNavigationController
    {

        public BattleNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController) :
            base(container, tabBarController, true)
        {
            AudioUtils.PlayBGM(ApplicationUtils.GetHomeBGM());
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            this.EnabledBackHardKey(true);

            // A non-empty stack is kept as it is, so returning to the tab does not reset the
            // user's place.
            if (this.IsEmptyViewController)
            {
                this.PushViewController(new BattleTopViewController(this.ContentView), destinationContent, navigationOptions);
            }

        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            MaterialManager.UnloadAllMaterials();
            base.Destroy();
        }

        /// <summary>
        /// Only for the PVP_BATTLE tab and only below the top. Status bits are checked in fixed
        /// order: QUICK_BATTLE, CLASSMATCH, DAIRY_COLOSSEUM, QUEST, and the first one set decides
        /// the result. It returns false when the user is already on the screen that bit points to.
        /// For example, with CLASSMATCH set, QUICK_BATTLE clear and a ClassMatchTopViewController
        /// on the stack, the result is false.
        /// </summary>
        public override bool GetSelectedTabLiliaNavIconRequired()
        {
            TabContent currentTab = LiliaNavHelper.GetCurrentLiliaNavTabContent();
            if (currentTab != TabContent.PVP_BATTLE)
            {
                return false;
            }
            if (this.IsTop)
            {
                return false;
            }
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE))
            {
                if (this.CurrentViewController is VsPlayerTopViewController)
                {
                    return false;
                }
                if (this.Contains<PracticeBattleTopViewController>())
                {
                    return false;
                }
                return true;
            }
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH))
            {
                if (this.CurrentViewController is VsPlayerTopViewController)
                {
                    return false;
                }
                if (this.Contains<ClassMatchTopViewController>())
                {
                    return false;
                }
                return true;
            }
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM))
            {
                if (this.CurrentViewController is VsPlayerTopViewController)
                {
                    return false;
                }
                if (this.Contains<ColosseumViewController>())
                {
                    var colosseumVC = this.GetViewController<ColosseumViewController>();
                    // A colosseum screen on the stack hides the icon only when it is the
                    // DairyColosseum one; any other colosseum still shows it.
                    return !colosseumVC.IsDairyColosseum;
                }
                return true;
            }
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST))
            {
                // Quest checks VsCpuTopViewController, where the other bits check
                // VsPlayerTopViewController.
                if (this.CurrentViewController is VsCpuTopViewController)
                {
                    return false;
                }
                if (this.Contains<QuestListViewController>())
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
        {
            return new NavigationBarPvPBattle(callback);
        }

    }
}
