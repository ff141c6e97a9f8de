/*
 * Controls the card box hub screen. On each appearance it connects to PvP, picks a destination
 * content and runs a loading sequence while the scene is locked: asset freshness, login bonus,
 * news, bonus data, SWF bundles and audio banks. Once that sequence has finished, later requests
 * skip it and go straight to MoveToContent. MoveToContent either builds the top view with its
 * bonus plate or opens the child controller for the chosen content. The top view sends the
 * player's selections back through ReadyToContent, so entry navigation and taps take the same
 * path.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class CardBoxTopViewController : AppViewController
    {
        /// <summary>
        /// Set only by the final step of the appear task. While it is false, StartAppearTask reruns
        /// the whole loading sequence. Nothing in this class clears it, so the loading runs at most
        /// once per controller instance.
        /// </summary>
        private bool mIsCompletedAppearTask = false;
        /// <summary>
        /// Filled by RetrieveBonus during the appear task. AddTopView reads its power-up bonus
        /// list, so the top view can only be built after that task has delivered a bonus.
        /// </summary>
        private MutableCardBoxBonusModel mBonus;
        /// <summary>
        /// Null whenever no top view is shown, which lets RemoveTopView be called repeatedly.
        /// </summary>
        private CardBoxTopView mTopView_mc = null;

        public CardBoxTopViewController(ReversiD.Views.AppDisplayObjectContainer container)
            : base(container)
        {
            Content = Content.CARD_BOX_TOP;
            Title = "棋箱";
        }

        public override void Appear(bool animated, Content destinationContent = Content.DECK_FORMATION, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;

            ConnectPvP();
            // DECK_FORMATION is this method's default argument, so it and UNKNOWN both resolve to
            // this controller's own content, CARD_BOX_TOP, and show the top view. Any other value
            // is passed through. For example, Appear(true) opens the top view rather than the deck
            // list. The deck list is still reachable through the top view callback, which calls
            // ReadyToContent directly.
            ReadyToContent(destinationContent == Content.DECK_FORMATION || destinationContent == Content.UNKNOWN ? Content : destinationContent);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            // The top view and plate are rebuilt on every MoveToContent for CARD_BOX_TOP, so they
            // are torn down here rather than kept while hidden.
            RemoveTopView();
            NavigationController.NavigationBar.HiddenDetail = false;
        }

        public override void Destroy()
        {
            RemoveTopView();

            // Releases the same two banks that StartAppearTask loads.
            AudioUtils.UnloadBanks(AudioBankType.MAIN_POWERUP, AudioBankType.MAIN_EVOLUTION);
            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CARD_BOX;
        }

        private void ReadyToContent(Content content)
        {
            // StartAppearTask reads mDestinationContent when it builds the news check, so the
            // field must be set before the task starts.
            mDestinationContent = content;
            StartAppearTask(delegate { MoveToContent(); });
        }

        private void StartAppearTask(Action completeCallback)
        {
            // After the first complete load, navigation happens immediately and the scene is not
            // locked again.
            if (mIsCompletedAppearTask)
            {
                completeCallback();
                return;
            }

            StopAppearTask();

            // Stays locked for the whole sequence. RetrieveBonus unlocks it only while its error
            // alert is open, and the final step releases it.
            MainScene.Instance.Lock(true);

            // The last step unlocks the scene, marks the load as complete and then runs the
            // callback. CheckNews receives true only when the destination is this controller's own
            // content.
            RunAppearTask(
                CheckAssetLastModified(),
                CheckLoginBonus(),
                CheckNews(mDestinationContent == Content),
                RetrieveBonus(),
                LoadSwfBundles(
                    LinkageSWF.CARD_BOX_TOP,
                    LinkageSWF.CARD_POWERUP,
                    LinkageSWF.CARD_EVOLVE,
                    LinkageSWF.CARD_BOX,
                    LinkageSWF.EVO_ITEM_BOX
                ),
                AssetOperationManager.CreateOperationAndWait(() => AudioUtils.LoadBanks(AudioBankType.MAIN_POWERUP, AudioBankType.MAIN_EVOLUTION)),
                Routine.Func(
                    delegate
                    {
                        MainScene.Instance.Unlock();
                        mIsCompletedAppearTask = true;
                        completeCallback();
                    }
                )
            );
        }

        /// <summary>
        /// Content values that are not listed do nothing.
        /// </summary>
        private void MoveToContent()
        {
            switch (mDestinationContent)
            {
                case Content.CARD_BOX_TOP:
                    // Refreshes the bonus model before the plate and top view are built from it.
                    mBonus.Update();
                    AddTopView();
                    break;
                case Content.DECK_FORMATION:
                    PushDeckFormationViewController();
                    break;
                case Content.EVOLUTION_BOX:
                    PushEvolutionBoxViewController();
                    break;
                case Content.CARD_BOX_POWER_UP_TOP:
                    PushPowerUpViewController();
                    break;
                case Content.CARD_BOX_EVOLUTION_TOP:
                    PushEvolutionViewController();
                    break;
                case Content.CARD_BOX_SALE:
                    PushSaleViewController();
                    break;
                case Content.STOCK_DECK_LIST:
                    // Deck storage opens through its own modal controller instead of being pushed
                    // onto this navigation stack.
                    PresentDeckStorageViewController();
                    break;
                case Content.CARD_BOX_POSSESSION:
                    PushPossessionViewController();
                    break;
                case Content.CARD_BOX_HELPER_LIST:
                    PushSetHelperViewController();
                    break;
                case Content.STAMP_TOP:
                    PushStampTopViewController();
                    break;
                case Content.CARD_BOX_EVENT_NOTIFICATION:
                case Content.CARD_BOX_EVENT_NOTIFICATION_DETAIL:
                    PushEventNotificationController();
                    break;
            }
        }

        /// <summary>
        /// Loops until the bonus is retrieved. On an API error it unlocks the scene and shows an
        /// alert. Closing the alert relocks the scene, flags the error and releases the wait, and
        /// the loop then starts again with a new cache object. The coroutine ends only after a
        /// successful retrieval.
        /// </summary>
        private IEnumerator RetrieveBonus()
        {
            while (true)
            {
                var waiting = true;
                var error = false;
                var apiCache = new CardBoxBonusAPICache();
                apiCache.Retrieve(
                    bonus =>
                    {
                        mBonus = bonus;
                        waiting = false;
                    },
                    apiError =>
                    {
                        MainScene.Instance.Unlock();
                        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                        {
                            MainScene.Instance.Lock(true);
                            error = true;
                            waiting = false;
                        }, "關閉");
                    }
                );

                // Yields one frame at a time until either callback clears waiting.
                while (waiting)
                {
                    yield return null;
                }

                if (!error)
                {
                    yield break;
                }
            }
        }

        private void AddTopView()
        {
            // Clears any earlier top view and plate, so repeated calls from ReadyToContent never
            // stack views.
            RemoveTopView();

            AddBonusPlateToNavigationBar(mBonus.PowerUpBonusList.List);

            // The top view starts below the bonus plate. If no plate view exists, the offset is 0.
            var offset = mBonusPlateView_mc == null ? 0f : mBonusPlateView_mc.BaseHeight;
            mTopView_mc = new CardBoxTopView(offset, EvdeMex.App.ReversiD.Utils.LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR,
                content =>
                {
                    // By this point the appear task has completed, so a tap here navigates at once
                    // without reloading.
                    ReadyToContent(content);
                }
            );
            mView_mc.addChild(mTopView_mc);
        }

        private void RemoveTopView()
        {
            // The plate is removed even when no top view exists.
            RemoveBonusPlateFromNavigationBar();

            if (mTopView_mc != null)
            {
                // The view is destroyed, then detached, then nulled, so a second call finds
                // nothing to remove.
                mTopView_mc.Destroy();
                mView_mc.removeChild(mTopView_mc);
                mTopView_mc = null;
            }
        }

        private void PushDeckFormationViewController()
        {
            DeckListViewController controller = new DeckListViewController(NavigationController.ContentView, Common.Essentials.DeckType.NORMAL);
            // Forwards the current navigation options. The evolution box push below is the only
            // push in this class that omits them.
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushEvolutionBoxViewController()
        {
            EvolutionBoxViewController controller = new EvolutionBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN);
        }

        private void PushPowerUpViewController()
        {
            PowerUpCardBoxViewController controller = new PowerUpCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushEvolutionViewController()
        {
            EvolutionCardBoxViewController controller = new EvolutionCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushSaleViewController()
        {
            SaleCardBoxViewController controller = new SaleCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PresentDeckStorageViewController()
        {
            StockDeckModalNavigationController.Create();
        }

        private void PushPossessionViewController()
        {
            PossessionCardBoxViewController controller = new PossessionCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushSetHelperViewController()
        {
            HelperCardListViewController controller = new HelperCardListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushStampTopViewController()
        {
            StampTopViewController controller = new StampTopViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushEventNotificationController()
        {
            EventNotificationListViewController controller = new EventNotificationListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(controller, Content.UNKNOWN, CurrentNavigationOptions);
        }
    }
}
