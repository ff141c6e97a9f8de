/*
 * Deck selection for class matches, limited to class-match decks and shown with a blue navigation
 * bar and a class-match title icon. After appearing, it may show a tutorial alert. The coroutine
 * waits for the alert to close, then records the tutorial step on the server and waits for that
 * call to finish, whether it succeeds or fails. Next pushes the class-match search screen.
 */
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectDeckClassMatchViewController : AbstractSelectPvPDeckViewController
    {
        /// <summary>
        /// Only class-match decks are offered, unlike the normal-deck screens.
        /// </summary>
        public SelectDeckClassMatchViewController(DisplayObjectContainer container) : base(container, DeckType.CLASS_MATCH)
        {
            this.ReadyType = PvPReadyType.CM;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.BLUE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CLASS_MATCH;
        }

        protected override void Next()
        {
            PushSearchViewControoler();
        }

        /// <summary>
        /// A coroutine that polls a shared waiting flag once per frame, first for the alert and
        /// then for the API call.
        /// </summary>
        protected override IEnumerator CompleteAppearTask()
        {
            // アラートを出さない
            if (!TutorialHelper.RequiredClassMatchDeckAlert)
            {
                yield break;
            }

            // アラート表示ロック
            bool waiting = true;
            // The alert's button handler only clears the flag. The loop below keeps the coroutine
            // waiting until that happens.
            Alert.Create(CameraHelper.AlertLayer
                       , "製作專用編組!"
                       , "階級對戰會使用專用的編組。首先就以銅級為主，製作COST為140的編組吧!"
                       , (sender, index) =>
                       {
                           waiting = false;
                       }
                       , "關閉"
                       , "sfx_sys005");

            while (waiting)
            {
                yield return null;
            }

            // API 通信ロック
            waiting = true;
            MainScene.Instance.Lock(true);
            // Marks the CLASSMATCH_DECK_ALERT tutorial bit with the value "1". Both callbacks
            // unlock the scene and clear the flag, so a failed update still ends the coroutine.
            UserManager.Instance.ProgressTutorialStatus(TutorialStatusBit.CLASSMATCH_DECK_ALERT,
                                                        "1",
                                                        result =>
                                                        {
                                                            MainScene.Instance.Unlock();
                                                            waiting = false;
                                                        },
                                                        error =>
                                                        {
                                                            MainScene.Instance.Unlock();
                                                            waiting = false;
                                                        }
                                                       );

            while (waiting)
            {
                yield return null;
            }
        }

        void PushSearchViewControoler()
        {
            // Pushes a new class-match search screen on the same container.
            SearchClassMatchViewController searchViewController = new SearchClassMatchViewController(mContainer_mc);
            NavigationController.PushViewController(searchViewController);
        }
    }
}
