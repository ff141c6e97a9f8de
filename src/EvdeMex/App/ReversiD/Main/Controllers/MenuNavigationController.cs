/*
 * Navigation controller for the menu tab. It starts the menu BGM when created and enables the
 * hardware back key on every appearance. It pushes a MenuTopViewController only when its stack is
 * empty. It shows the navigation bar's detail only for friend-related screens. Teardown
 * unsubscribes its handler and unloads all materials before the base Destroy.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Controllers
{

    public class MenuNavigationController : AppNavigationController
    {

        public MenuNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController)
            : base(container, tabBarController, true)
        {
            NavigationEvent += new System.EventHandler<NavigationEventArgs>(OnNavigationChanged);

            AudioUtils.PlayBGM("mus001");
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            EnabledBackHardKey(true);

            // Only an empty stack gets a new menu top, so a later appearance keeps the screen that
            // was open and just forwards the destination through the base call.
            if (IsEmptyViewController)
            {
                PushViewController(new MenuTopViewController(ContentView), destinationContent, navigationOptions);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            NavigationEvent -= OnNavigationChanged;

            MaterialManager.UnloadAllMaterials();

            base.Destroy();
        }

        protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
        {
            return new NavigationBarMenu(callback);
        }

        private void OnNavigationChanged(object sender, NavigationEventArgs args)
        {
            // The four friend screens show the bar's detail; every other content hides it.
            switch (args.Content)
            {
                case Content.FRIEND_LIST:
                case Content.FRIEND_REQUEST_LIST:
                case Content.FRIEND_SEARCH:
                case Content.FRIEND_APPLY:
                    NavigationBar.HiddenDetail = false;
                    break;
                default:
                    NavigationBar.HiddenDetail = true;
                    break;
            }
        }
    }
}
