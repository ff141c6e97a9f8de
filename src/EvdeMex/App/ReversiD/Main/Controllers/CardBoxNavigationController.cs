/*
 * Navigation stack for the card box tab. On creation it starts the home BGM; on Appear it enables
 * the back hard key and pushes CardBoxTopViewController when the stack is empty; on Destroy it
 * unloads all materials. It also decides whether the selected tab shows the Lilia nav icon and
 * supplies a card-box navigation bar.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using System;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class CardBoxNavigationController : AppNavigationController
    {
        public CardBoxNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController)
            : base(container, tabBarController, true)
        {
            AudioUtils.PlayBGM(ApplicationUtils.GetHomeBGM());
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            EnabledBackHardKey(true);

            // Pushing only onto an empty stack keeps the screens already open when the tab appears
            // again.
            if (IsEmptyViewController)
            {
                PushViewController(new CardBoxTopViewController(ContentView), destinationContent, navigationOptions);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // Materials are unloaded before the base class tears the stack down.
            MaterialManager.UnloadAllMaterials();
            base.Destroy();
        }

        /// <summary>
        /// The icon shows only when the current Lilia nav tab is the card box, the stack is not at
        /// its top screen, and no PowerUpCardBoxViewController is in the stack.
        /// </summary>
        public override bool GetSelectedTabLiliaNavIconRequired()
        {
            var currentTabContent = LiliaNavHelper.GetCurrentLiliaNavTabContent();
            if (currentTabContent != TabContent.CARD_BOX) // 自分のタブでないときは表示しない
            {
                return false;
            }

            if (IsTop) // TOPの場合は表示しない
            {
                return false;
            }

            return !this.Contains<PowerUpCardBoxViewController>(); // パワーアップ中は表示しない
        }

        protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
        {
            return new NavigationBarCardBox(callback);
        }
    }
}
