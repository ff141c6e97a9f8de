/*
 * Hosts the main screen's tab bar, a profile header and one navigation controller at a time, the
 * one for the selected tab. A tab tap (OnTabSelected) or a Select call reaches
 * ChangeNavigationController. It either acts within the current tab, or it locks the scene, hides
 * the old controller, and then destroys it, unloads unused assets and builds the new one in a
 * serial coroutine. SelectedTabContent and mActiveNavigationController are the shared state that
 * IsTop, Appear and the LiliaNav icon logic read. Navigation events from the active controller and
 * user data updates both end in UpdateLiliaNavIcons. TabBar and the profile header are created in
 * LoadView, so Select, Destroy and the icon methods depend on it having run.
 */
using System;
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class MainTabBarController : AppViewController
    {
        /// <summary>
        /// Names the tab whose controller is current or being built; it is set only inside
        /// CreateNewNavigationControlller, so while a switch is pending it still names the old tab.
        /// </summary>
        public TabContent SelectedTabContent { get; private set; }
        public MainTabBar TabBar { get; private set; }

        public bool IsTop
        {
            get
            {
                // False whenever no controller exists, including the span of a tab switch after
                // DestroyNavigationController has run.
                return this.mActiveNavigationController != null && this.mActiveNavigationController.IsTop;
            }
        }

        private TabContent mStartTab;
        private AppNavigationController mActiveNavigationController;
        private ProfileHeaderView mProfileHeader_mc;

        public MainTabBarController(DisplayObjectContainer container, TabContent startTab)
            : base(container)
        {
            mStartTab = startTab;

            UserManager.Instance.UpdateUserDataEvent += new EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // With no start tab and nothing built yet there is nothing to show, so only the base
            // appearance happens.
            if (mStartTab == TabContent.UNKNOWN && mActiveNavigationController == null)
            {
                return;
            }

            // The first appearance builds the start tab's controller; later appearances forward
            // the destination to the controller that already exists.
            if (mActiveNavigationController == null)
            {
                Select(mStartTab, destinationContent, navigationOptions);
            }
            else
            {
                mActiveNavigationController.Appear(animated, destinationContent, navigationOptions);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            if (mActiveNavigationController != null)
            {
                mActiveNavigationController.Disappear(animated);
            }
        }

        public override void Destroy()
        {
            // The active controller is torn down first, while the tab bar and header it sits
            // beside still exist.
            DestroyNavigationController();

            TabBar.Destroy();

            mProfileHeader_mc.Destroy();

            UserManager.Instance.UpdateUserDataEvent -= new EventHandler<UserDataUpdateEventArgs>(OnUpdateUserData);

            base.Destroy();
        }

        public void Select(TabContent newTabContent, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // Select moves the tab bar's highlight itself, whereas OnTabSelected is called by the
            // tab bar and only needs the controller change.
            TabBar.Select(newTabContent, false);
            ChangeNavigationController(newTabContent, destinationContent, navigationOptions);
        }

        public void UpdateLiliaNavIcons()
        {
            TabBar.HideAllLiliaNavIcons();

            // Once every LiliaNav step is done, all icons stay hidden.
            if (LiliaNavHelper.IsAllCompleted)
            {
                return;
            }

            var currentLiliaNavTabContent = LiliaNavHelper.GetCurrentLiliaNavTabContent();
            TabBar.LiliaNavIconEnabledAt(currentLiliaNavTabContent, true);

            // For the selected tab, the active controller's answer overrides the icon just
            // enabled. For example, if the current LiliaNav tab is MENU and MENU is selected, the
            // icon shows only if the menu controller requires it.
            if (currentLiliaNavTabContent == SelectedTabContent && this.mActiveNavigationController != null)
            {
                // Skipped while no active controller exists, such as during a tab switch.
                var selectedTabLiliaNavIconRequired = this.mActiveNavigationController.GetSelectedTabLiliaNavIconRequired();
                TabBar.LiliaNavIconEnabledAt(SelectedTabContent, selectedTabLiliaNavIconRequired);
            }
        }

        public void CheckBackable()
        {
            // A back button is offered whenever the active controller is not at its root, or no
            // controller exists.
            TabBar.Backable = !IsTop;
        }

        public void ActiveProfileHeader(bool active, bool visibleShadow)
        {
            mProfileHeader_mc.visible = active;
            mProfileHeader_mc.HiddenShadow = !visibleShadow;
        }

        protected override void LoadView()
        {
            base.LoadView();

            // Inserting at index 0 keeps navigation content drawn beneath the tab bar and profile
            // header added after it.
            mContainer_mc = new AppDisplayObjectContainer();
            mView_mc.addChildAt(mContainer_mc, 0);

            TabBar = new MainTabBar(OnTabSelected);

            mView_mc.addChild(TabBar);

            mProfileHeader_mc = new ProfileHeaderView();
            mView_mc.addChild(mProfileHeader_mc);
            mProfileHeader_mc.visible = false;
        }

        private void OnTabSelected(TabContent newTabContent)
        {
            ChangeNavigationController(newTabContent);
        }

        private void ChangeNavigationController(TabContent newTabContent, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // UNKNOWN acts as a back request and pops one screen instead of switching tabs.
            if (newTabContent == TabContent.UNKNOWN)
            {
                this.mActiveNavigationController.PopViewController();
                return;
            }
            // 同じタブの場合
            var equalsTab = this.SelectedTabContent == newTabContent;
            // Re-selecting the current tab pops to its root, passing the destination along. If it
            // is already at the root, a given destination re-appears the controller; with no
            // destination nothing happens.
            if (equalsTab)
            {
                if (!IsTop)
                {
                    PopToTopViewController(destinationContent, navigationOptions);
                }
                else if (destinationContent != Content.UNKNOWN && this.mActiveNavigationController != null)
                {
                    this.mActiveNavigationController.Appear(true, destinationContent, navigationOptions);
                }
                return;
            }
            // The scene stays locked through the asynchronous switch; this method does not unlock
            // it.
            MainScene.Instance.Lock(true);

            ActiveProfileHeader(true, true);

            TabBar.Backable = false;

            if (this.mActiveNavigationController != null)
            {
                this.mActiveNavigationController.Disappear(animated: true);
            }

            // Order matters: the old controller is destroyed before unused assets are unloaded,
            // and only then is the new one built. The iterator passed last does not run its body
            // until the serial routine reaches it.
            UnityUtils.StartCoroutine(Routine.Serial(
                Routine.Func(() => DestroyNavigationController()),
                AssetOperationManager.CreateOperationAndWait(STResources.UnloadUnusedAssets),
                CreateNewNavigationControlller(newTabContent, destinationContent, navigationOptions)));
        }

        private IEnumerator CreateNewNavigationControlller(TabContent tabContent,
                                                           Content destinationContent,
                                                           INavigationOptions navigationOptions)
        {
            SelectedTabContent = tabContent;
            mActiveNavigationController = CreateNavigationController(SelectedTabContent);
            // Subscribed here and removed in DestroyNavigationController, so each controller is
            // subscribed only while it is active.
            mActiveNavigationController.NavigationEvent += OnNavigationUpdated;
            mActiveNavigationController.NavigationBar.UpdateUserData(UserManager.Instance.User);

            /* 
             * このコルーチンから PNG のロードするとテクスチャが透明になって表示されてしまうため１テンポ遅らせる
             */
            yield return null;

            this.mActiveNavigationController.Appear(animated: true, destinationContent: destinationContent, navigationOptions: navigationOptions);
        }

        private void PopToTopViewController(Content destinationContent, INavigationOptions navigationOptions)
        {
            if (mActiveNavigationController != null)
            {
                this.mActiveNavigationController.PopToTopViewController(destinationContent, navigationOptions);
            }
        }

        private void DestroyNavigationController()
        {
            if (mActiveNavigationController != null)
            {
                mActiveNavigationController.NavigationEvent -= OnNavigationUpdated;
                mActiveNavigationController.Destroy();
                mActiveNavigationController = null;
            }
        }

        private AppNavigationController CreateNavigationController(TabContent tabContent)
        {
            AppNavigationController navigationController = null;

            switch (tabContent)
            {
                // Any tab value not listed, such as UNKNOWN, yields null.
                case TabContent.SHOP:
                    navigationController = new ShopNavigationController(mContainer_mc, this);
                    break;
                case TabContent.PVP_BATTLE:
                    navigationController = new BattleNavigationController(mContainer_mc, this);
                    break;
                case TabContent.CARD_BOX:
                    navigationController = new CardBoxNavigationController(mContainer_mc, this);
                    break;
                case TabContent.GACHA:
                    navigationController = new GachaNavigationController(mContainer_mc, this);
                    break;
                case TabContent.MENU:
                    navigationController = new MenuNavigationController(mContainer_mc, this);
                    break;
            }

            return navigationController;
        }

        private void OnNavigationUpdated(object sender, NavigationEventArgs args)
        {
            var topViewController = mActiveNavigationController.CurrentViewController;
            var profileHeaderHidden = topViewController.ProfileHeaderHidden();
            var profileHeaderShadowHidden = topViewController.ProfileHeaderShadowHidden();

            ActiveProfileHeader(!profileHeaderHidden, !profileHeaderShadowHidden);
            // The navigation bar sits at 0 when the header is hidden, otherwise just below it at
            // PROFILE_HEADER_H.
            mActiveNavigationController.NavigationBar.y = profileHeaderHidden ? 0 : LayoutUtils.PROFILE_HEADER_H;

            // The background is changed only when the scene instance exists; the header and icons
            // are updated regardless.
            if (MainScene.Instance != null)
            {
                MainScene.Instance.ChangeBackgroundStyle(topViewController.PreferredMainSceneBackgroundStyle());
            }

            UpdateLiliaNavIcons();
        }

        private void OnUpdateUserData(object sender, UserDataUpdateEventArgs args)
        {
            UpdateLiliaNavIcons();
        }
    }
}
