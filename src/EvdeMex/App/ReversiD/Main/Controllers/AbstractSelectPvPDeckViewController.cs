/*
 * Base for PvP deck-selection screens. On Appear it registers the back key, calls AuthLive on the
 * ready session if one exists and starts an appear task. That task locks the scene, loads the deck
 * and PvP ready SWF bundles, fetches the deck list once, runs the subclass's CompleteAppearTask,
 * then unlocks and adds the footer and deck picker. The fetched list is cached in mDeckValidator;
 * Refresh clears it and replays Disappear and Appear so an edited deck is reloaded. The footer
 * confirm button calls Next, which subclasses override, and its cancel button calls CancelReady.
 */
using System.Collections;
using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public abstract class AbstractSelectPvPDeckViewController : AbstractPvPReadyViewController {
        protected DeckType mDeckType;

        protected DeckValidator mDeckValidator;

        SelectBattleDeckViewController mDeckController;

        private SelectDeckViewFooter mFooter_mc;

        /// <summary>
        /// Set by Destroy so deck-list callbacks that arrive later return without touching the
        /// scene or fields.
        /// </summary>
        private bool mDestroy = false;
        /// <summary>
        /// Stored so the sound applies both to a footer that already exists and to one created
        /// later by AddFooterView.
        /// </summary>
        private string mSeClickEnabled;

        public AbstractSelectPvPDeckViewController(DisplayObjectContainer container, DeckType deckType = DeckType.NORMAL) : base(container) {
            this.Content = Content.PVP_SELECT_DECK;
            Title = "編組選擇";
            mDeckType = deckType;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);

            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);

            if (Ready != null) {
                Ready.AuthLive();
            }

            StartAppearTask();
        }

        public override void Disappear(bool animated) {
            base.Disappear(animated);

            RemoveFooterView();
            RemoveSelectDeckViewController();

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
        }

        public override void Destroy() {
            mDestroy = true;

            RemoveFooterView();
            RemoveSelectDeckViewController();

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Destroy();
        }

        public void SetSeClickEnabled(string seClickEnabled) {
            mSeClickEnabled = seClickEnabled;
            // A null or empty value leaves the footer's current sound unchanged.
            if (!string.IsNullOrEmpty(mSeClickEnabled) && mFooter_mc != null) {
                mFooter_mc.SeClickEnabled = mSeClickEnabled;
            }
        }

        protected virtual void Next() {

        }

        protected virtual IEnumerator CompleteAppearTask() {
            yield break;
        }

        /// <summary>
        /// Clearing the validator makes RetrieveDeckList call the API again on the following Appear
        /// instead of reusing the cached list.
        /// </summary>
        void Refresh() {
            Disappear(false);
            mDeckValidator = null;
            Appear(true);
        }

        private void StartAppearTask() {
            // Any earlier appear task is stopped first, so two loads never run side by side.
            StopAppearTask();

            MainScene.Instance.Lock(true);
            // Steps run in order: bundles, deck list, subclass completion, then unlock and views.
            // On error, the scene lock is released by the deck-list error callback instead.
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.DECK, LinkageSWF.PVP_READY),
                RetrieveDeckList(),
                CompleteAppearTask(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();

                    AddViews();
                })
            );
        }

        private void AddFooterView() {
            RemoveFooterView();
            mFooter_mc = new SelectDeckViewFooter(() => {
                Next();
            }, () => {
                CancelReady();
            });
            if (!string.IsNullOrEmpty(mSeClickEnabled)) {
                mFooter_mc.SeClickEnabled = mSeClickEnabled;
            }
            mView_mc.addChild(mFooter_mc);
        }

        private void RemoveFooterView() {
            if (mFooter_mc != null) {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        private void AddSelectDeckViewController() {
            RemoveSelectDeckViewController();

            // Ready types that cannot use trial decks get null in place of the trial list.
            bool isUsableTrialDeck = PvPReadyHelper.IsUsableTrialDeck(ReadyType);
            mDeckController = new SelectBattleDeckViewController(
                    CameraHelper.PvPReadyLayer,
                    ReadyType,
                    false,
                    isUsableTrialDeck,
                    mDeckValidator.TargetDeckList,
                    isUsableTrialDeck ? mDeckValidator.TrialDeckList : null,
                    TargetBattleArea
                );
            // The select button tracks whether the swiped deck is usable; deckNo is one-based, so
            // deck 1 is deckList[0].
            mDeckController.SwipeDeckCallback = new Action<ICardDeckList, bool, int>((deckList, usable, deckNo) => {
                mFooter_mc.SelectButtonEnabled = usable;
                if (usable) {
                    Controller.SelectedDeck = deckList[deckNo - 1];
                }
            });
            mDeckController.ContentDisplayRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.PVP_READY_FOOTER_H);
            // UNKNOWN means the editor came back to this screen, so the deck list is reloaded; any
            // other destination cancels the ready.
            mDeckController.DeckEditedCallback = content => {
                if (content == Content.UNKNOWN) {
                    Refresh();
                } else {
                    CancelReady();
                }
            };
            mDeckController.Appear(true);
        }

        private void RemoveSelectDeckViewController() {
            if (mDeckController != null) {
                mDeckController.Destroy();
                mDeckController = null;
            }
        }

        IEnumerator RetrieveDeckList() {
            // A cached validator skips the API, so only the first Appear after construction or
            // Refresh fetches.
            if (mDeckValidator != null) {
                yield break;
            }

            // The loop below polls this flag every frame until the success callback clears it. On
            // error it stays set, and closing the alert closes the ready.
            bool waiting = true;

            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deckValidator) => {
                if (mDestroy) return;
                MainScene.Instance.Unlock();

                mDeckValidator = deckValidator;
                waiting = false;
            }, (sender, apiError) => {
                if (mDestroy) return;
                MainScene.Instance.Unlock();

                AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, apiError, (alert, index) => {
                    CloseReady(false);
                }, "關閉");
            });
            api.Send(mDeckType, false, true);

            while (waiting) {
                yield return null;
            }
        }

        void AddViews() {
            // Without a target deck list nothing can be chosen, so an alert naming the deck type
            // is shown and closing it closes the ready.
            if (mDeckValidator.TargetDeckList == null) {
                Alert.Create(CameraHelper.PvPReadyLayer,
                    null,
                    "バトルに必要なデッキを取得できませんでした。\n[" + mDeckType.ToString() + "]",
                    (alert, index) => {
                        CloseReady(false);
                    },
                    "關閉", "sfx_sys005"
                );
                return;
            }

            AddFooterView();
            AddSelectDeckViewController();
        }

        void OnBackEvent(object sender, HardKeyBackEventArgs args){
            if (HardKeyBackable.BackablePvPReadyNavigation()) {
                CloseReady(false);
            }
        }

    }

}
