/*
 * Battle-ready screen shown before a PvP match. On Appear it keeps the device awake, plays a
 * sound, vibrates and fetches the deck list under a scene lock. When the decks arrive it picks a
 * starting deck and shows the info view with that deck and a countdown of mTimeoutSeconds, 30 by
 * default. From the info view the player can open a deck picker, view the opponent's leader card
 * or confirm. Confirming, or the countdown ending, passes the shown deck to the ready session
 * through SetOwnDeck. mDestroy makes API callbacks that arrive after Destroy do nothing.
 */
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
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public class PvPBattleInfoViewController : AbstractPvPReadyViewController {
        public const int TIMEOUT_SECONDS_BATTLE_INFO = 30;

        private System.Action mErrorCallback;

        private int mTimeoutSeconds = TIMEOUT_SECONDS_BATTLE_INFO;

        private CardDeckListModel mMyDeckList;

        private CardDeckListModel mTrialDeckList;

        /// <summary>
        /// Deck shown on the info view and later handed to Controller and the ready session.
        /// </summary>
        private CardDeckModel mSelectedDeck;

        private string mBoardId;

        private PvPBattleOpponentModel mOpponent;

        SelectBattleDeckViewController mDeckController;

        PvPBattleInfoView mInfoView_mc;

        private bool mDestroy = false;

        public PvPBattleInfoViewController(DisplayObjectContainer container, PvPReadyType type, string boardId, PvPBattleOpponentModel opponent) : base(container) {
            this.Content = Content.PVP_BATTLE_READY;
            Title = "戰鬥準備";
            ReadyType = type;
            mBoardId = boardId;
            mOpponent = opponent;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            AudioManager.PlayAudioEvent("sfx_sys060_s");
            VibrateService.Start(1);

            RetrieveDeckList();
        }

        public override void Disappear(bool animated) {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            RemoveInfoView();

            base.Disappear(animated);
        }

        public override void Destroy() {
            mDestroy = true;

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            RemoveSelectDeckViewController();
            RemoveInfoView();

            base.Destroy();
        }

        private void AddInfoView() {
            RemoveInfoView();
            mInfoView_mc = new PvPBattleInfoView(ReadyType, mOpponent, mBoardId, (isTimeout) => {
                // isTimeout is true when the countdown ran out. A timeout, or pressing complete
                // with no picker open, finishes the ready with the current deck; otherwise only
                // the picker's choice is applied.
                if (mDeckController == null || isTimeout) {
                    SelectReadyComplete();
                } else {
                    SelectDeckComplete();
                }
            }, () => {
                PresentOthersCardDetail(mOpponent.LeaderCard.CopyAsMutableCardModel());
            }, (count) => {
            }, () => {
                AddSelectDeckViewController();
            });
            mView_mc.addChild(mInfoView_mc);
            mInfoView_mc.ChangeDeck(mSelectedDeck);
            mInfoView_mc.StartCountDown(mTimeoutSeconds);
        }

        private void RemoveInfoView() {
            if (mInfoView_mc != null) {
                mInfoView_mc.Destroy();
                mView_mc.removeChild(mInfoView_mc);
                mInfoView_mc = null;
            }
        }

        private void AddSelectDeckViewController() {
            RemoveSelectDeckViewController();

            mDeckController = new SelectBattleDeckViewController(CameraHelper.PvPReadyLayer, ReadyType, false, PvPReadyHelper.IsUsableTrialDeck(ReadyType), mMyDeckList, mTrialDeckList, null);
            // Swiping in the picker saves nothing; the choice takes effect only in
            // SelectDeckComplete.
            mDeckController.IsDisposeDeckSWFOnDestroy = false;
            mDeckController.IsSaveDeckNoOnSwipe = false;
            mDeckController.IsIncompleteDeckEditabled = false;
            mDeckController.ContentDisplayRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.PVP_READY_FOOTER_H);
            mDeckController.Appear(true);

            // While the picker is open the info plate is hidden and the button switches to deck
            // completion; RemoveSelectDeckViewController switches it back to ready completion.
            if (mInfoView_mc != null) {
                mInfoView_mc.PlateHidden = true;
                mInfoView_mc.ShowDeckCompleteButton();
            }
        }

        private void RemoveSelectDeckViewController() {
            if (mDeckController != null) {
                mDeckController.Destroy();
                mDeckController = null;
            }
            if (mInfoView_mc != null) {
                mInfoView_mc.ShowReadyCompleteButton();
            }
        }

        private void RetrieveDeckList() {
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deckValidator) => {
                OnDeckRetriveSuccess(deckValidator);
            }, (sender, apiError) => {
                OnDeckRetrieveError(apiError);
            });
            MainScene.Instance.Lock(true);
            // Trial decks are requested only for ready types that can use them, matching the check
            // in OnDeckRetriveSuccess.
            api.Send(DeckType.NORMAL, false, PvPReadyHelper.IsUsableTrialDeck(ReadyType));
        }

        private void OnDeckRetriveSuccess(DeckValidator deckValidator) {
            if (mDestroy) return;
            MainScene.Instance.Unlock();
            mMyDeckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
            if (PvPReadyHelper.IsUsableTrialDeck(ReadyType)) {
                mTrialDeckList = deckValidator.TrialDeckList;
            }

            // Starts from the last used deck of whichever list DeckHelper says to show. Deck
            // numbers are one-based, so a last deck number of 3 selects index 2.
            DeckType showDeckType = DeckHelper.GetDisplayDeckType(mTrialDeckList);
            if (showDeckType == DeckType.TRIAL_DECK) do {
                    int lastDeckNo = DeckHelper.GetLastDeckNo(mTrialDeckList);
                    mSelectedDeck = mTrialDeckList[lastDeckNo - 1];
                } while (false);
            else do {
                    int lastDeckNo = DeckHelper.GetLastDeckNo(mMyDeckList);
                    mSelectedDeck = mMyDeckList[lastDeckNo - 1];
                } while (false);

            // If that deck is unusable, the first usable own deck is taken and saved as last used.
            // Failing that, the first trial deck is taken and saved by trial id; with neither,
            // mSelectedDeck stays null.
            if (!mSelectedDeck.Usable()) {
                mSelectedDeck = mMyDeckList.GetFirstUsableDeck();
                if (mSelectedDeck == null) {
                    // トライアル編成が取得できたときはそちらを表示する
                    if (mTrialDeckList == null ||
                    mTrialDeckList.DeckCount == 0) {
                    } else {
                        mSelectedDeck = mTrialDeckList[0];
                        DeckHelper.SaveLastUseTrialDeckId(mSelectedDeck.TrialDeckId);
                    }
                } else {
                    DeckHelper.SaveLastUseDeckNo(mMyDeckList, mSelectedDeck.No);
                }
            }
            AddInfoView();
        }

        private void OnDeckRetrieveError(APIError apiError) {
            if (mDestroy) return;
            MainScene.Instance.Unlock();
            AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, apiError, (alert, index) => {
                // Closing the error alert fails the ready with API_ERROR.
                FailReady(PvPFailureReason.API_ERROR);
            }, "關閉");
        }

        /// <summary>
        /// A usable deck shown in the picker becomes the selected deck, is saved as last used (by
        /// trial id for trial lists, by number otherwise) and appears on the info view. An unusable
        /// one keeps the previous deck and shows the plate again. The picker is removed in both
        /// cases.
        /// </summary>
        private void SelectDeckComplete() {
            if (mDeckController == null) {
                return;
            }
            CardDeckListModel deckList = mDeckController.GetCurrentDeckList();
            int deckNo = mDeckController.GetDisplayDeckNo();
            CardDeckModel selectedDeck = deckList[deckNo - 1];
            if (selectedDeck.Usable()) {
                mSelectedDeck = deckList[deckNo - 1];
                if (deckList.IsTrial) {
                    DeckHelper.SaveLastUseTrialDeckId(mSelectedDeck.TrialDeckId);
                } else {
                    DeckHelper.SaveLastUseDeckNo(deckList, mSelectedDeck.No);
                }
                deckList.ChangeLastUseDeckNo(mSelectedDeck.No);
                mInfoView_mc.ChangeDeck(mSelectedDeck);
                mDeckController.Destroy();
            } else {
                mInfoView_mc.PlateHidden = false;
            }
            RemoveSelectDeckViewController();
        }

        /// <summary>
        /// Applies any open picker choice before locking the info view; the deck reaches the ready
        /// session only when Controller is set.
        /// </summary>
        private void SelectReadyComplete() {
            SelectDeckComplete();
            mInfoView_mc.PlateHidden = false;
            mInfoView_mc.Lock();

            if (Controller == null) {
                return;
            }

            Controller.SelectedDeck = mSelectedDeck;
            Ready.SetOwnDeck(Controller.SelectedDeck);
        }
    }
}
