/*
 * Shows the player's decks as a two-axis pager: horizontal pages are the deck slots of the current
 * deck type (1-based), and vertical pages are the deck types that DeckGroupFactory reports as
 * valid for the loaded data. On appear it loads the deck asset bundle, fetches the deck list once
 * through DeckListAPI into a DeckValidator, and then builds the deck view. The edit,
 * leader-change, group and stock-deck screens all receive that same validator, and ChangeDeck
 * redraws the view from it after each change. mIsSwipable blocks paging while a modal, menu or
 * tutorial is open. The event subclass adds a footer, a one-shot completion callback,
 * battle-specific bar styling and a rule alert shown once per battle area.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// Pager controller for deck formation; TargetDeckList is only available after RetrieveDeckList
    /// succeeds, and most members below read it without a null check, so they must run after the
    /// appear task has built the page.
    /// </summary>
    public class DeckListViewController : PageViewController
    {
        /// <summary>
        /// Holds the loaded deck data and the selected deck type; stays null until the DeckListAPI
        /// success callback sets it, and once set it is reused, so later appears do not fetch the
        /// list again.
        /// </summary>
        protected DeckValidator mDeckValidator;
        /// <summary>
        /// Fixed at construction; the navigation bar style and title icon keep following this type
        /// even after the user switches types.
        /// </summary>
        private DeckType mFirstDeckType;

        /// <summary>
        /// Deck type currently shown; sent to the deck-list and rename APIs and updated by
        /// ChangeDeckType.
        /// </summary>
        private DeckType mTargetDeckType;
        //デッキのスワイプを禁止するかどうか
        private bool mIsSwipable = true;
        //はじめ表示のみ、スワイプボタンをだす
        private bool mIsInitialDisplay = true;

        //カードデッキダミ
        private DeckViewEdit mDeckView_mc;
        //デッキメニュー
        private DeckMenuViewController mDeckMenuViewController;
        /// <summary>
        /// Modal type picker; at most one is kept, because PresendDeckGroupViewController destroys
        /// any previous one first.
        /// </summary>
        private DeckGroupViewController mDeckGroupViewController;

        //デッキ交換
        private StockDeckDelegate mStockDeckDelegate = new StockDeckDelegate();
        //縦ページ・横ページの戻り先記憶
        private Dictionary<DeckType, int> mHorizontalPageHistory = new Dictionary<DeckType, int>();

        public DeckListViewController(DisplayObjectContainer container, DeckType targetDeckType) : base(container, 1, 1)
        {
            // Marks this screen as deck formation for the navigation system.
            Content = Content.DECK_FORMATION;
            Title = "編組";
            // Both fields start equal; only mTargetDeckType changes afterwards.
            mFirstDeckType = targetDeckType;
            mTargetDeckType = targetDeckType;
        }

        /// <summary>
        /// Returns null before the validator is loaded, or when the list fetch failed.
        /// </summary>
        protected CardDeckListModel TargetDeckList
        {
            get { return mDeckValidator == null ? null : mDeckValidator.TargetDeckList; }
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Uses the type passed at construction, not the current target type.
            return NavigationBarStyleUtils.GetStyle(mFirstDeckType);
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarStyleUtils.GetTitleIcon(mFirstDeckType);
        }

        public override string PreferredNavigationBarSubTitle()
        {
            return null;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // The base appear runs first so that NavigationController and the navigation options
            // are in place before the right item is set and AddChildren reads
            // CurrentNavigationOptions.
            base.Appear(animated, destinationContent, navigationOptions);
            //カード更新アニメーションスタート
            CardThumbnailAnimationSync.Start();
            //右アイテムセット
            SetNavigationBarRightItemDeckType();
            
            // Rebuilds the page content on every appear, because Disappear removes the deck view.
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // Mirrors Appear: stops the thumbnail animation and clears the right bar item this
            // screen installed.
            CardThumbnailAnimationSync.Stop();
            NavigationController.NavigationBar.SetRightItem(null);
            // The deck view is destroyed here and recreated by the next StartAppearTask.
            RemoveDeckView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // Releases everything this controller created, including any open menu or type picker,
            // before the base teardown.
            CardThumbnailAnimationSync.Stop();
            RemoveDeckView();
            DestroyDeckMenuViewController();
            DestroyDeckGroupMenuViewController();
            //CardBoxCache をクリア
            CardBoxStateCache.Unset(CardBoxCacheKey.DECK_EDIT);
            base.Destroy();
        }

        virtual protected void StartAppearTask()
        {
            // Stops any appear task still running, so two loads never overlap when the screen
            // appears again quickly.
            StopAppearTask();
            // Input stays locked until both the bundle load and the list fetch have finished.
            MainScene.Instance.Lock(true);
            RunAppearTask(LoadSwfBundles(LinkageSWF.DECK), RetrieveDeckList(), Routine.Func(() => {
                MainScene.Instance.Unlock();
                // If the fetch failed, the error alert has already been shown and the page is left
                // empty.
                if (TargetDeckList != null)
                {
                    AddChildren();
                }
            }));
        }

        protected override void AddChildren()
        {
            // Base children come first, then the deck view, because the page number and label
            // steps below depend on mDeckView_mc.
            base.AddChildren();
            AddDeckView();
            
            //戻ってきたページは記憶する
            if (!mHorizontalPageHistory.ContainsKey(TargetDeckList.Type))
            {
                // The deck number requested by the caller is used only the first time a type is
                // shown; the options are then cleared.
                int goalNo = CurrentNavigationOptions.DeckNo;
                CurrentNavigationOptions = null;
                //最大デッキ数が2で、goalNo = 3とかはエラーにならないように
                if (goalNo >= 1 && goalNo <= TargetDeckList.DeckCount)
                {
                    // Example: with DeckCount 2, goalNo 2 is kept, while goalNo 0 or 3 falls back
                    // to the last deck number that DeckHelper saved for this type.
                    mHorizontalPageHistory[TargetDeckList.Type] = goalNo;
                }
                else
                {
                    mHorizontalPageHistory[TargetDeckList.Type] = DeckHelper.GetLastDeckNo(TargetDeckList);
                }
            }
            // Later visits to a type return to the page recorded in the history by ChangeDeck.
            CurrentHorizontalPage = mHorizontalPageHistory[TargetDeckList.Type];

            // Vertical pages are 1-based positions in the valid type list; a type missing from the
            // list gives IndexOf -1 and so page 0.
            CurrentVerticalPage = DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator).IndexOf(TargetDeckList.Type) + 1;
            // Forces a redraw of the chosen deck through ChangeDeck.
            UpdateHorizontalPage();
            CheckTutorial();

            // The type label is shown automatically only on the first build; ChangeDeckType shows
            // it again when the type changes.
            if (mIsInitialDisplay)
            {
                mDeckView_mc.ShowDeckTypeLabel(mTargetDeckType);
                mIsInitialDisplay = false;
            }
        }

        protected override int GetTotalHorizontalPages()
        {
            // One horizontal page per deck slot of the current type.
            return TargetDeckList.DeckCount;
        }

        protected override int GetTotalVerticalPages()
        {
            // The list is rebuilt on each call from the validator, so it reflects the validator's
            // current state.
            return DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator).Count;
        }

        protected override void UpdateHorizontalPage()
        {
            base.UpdateHorizontalPage();
            // Every horizontal page change saves the page and redraws the deck.
            ChangeDeck(CurrentHorizontalPage);
        }

        protected override void UpdateVerticalPage()
        {
            base.UpdateVerticalPage();

            try
            {
                // Maps the 1-based vertical page back to a deck type, e.g. page 2 selects
                // values[1].
                List<DeckType> values = DeckGroupFactory.CreateValidDeckTypeList(mDeckValidator);
                DeckType deckType = values[CurrentVerticalPage - 1];
                // An index outside the list throws, the exception is swallowed, and the current
                // type stays as it is.
                ChangeDeckType(deckType);
            }
            catch (Exception) { }
        }

        protected override bool GetHorizontalSwipeEnabled()
        {
            // Paging needs both the base condition and no modal open on this screen.
            return base.GetHorizontalSwipeEnabled() && mIsSwipable;
        }

        protected override bool GetVerticalSwipeEnabled()
        {
            return base.GetVerticalSwipeEnabled() && mIsSwipable;
        }

        virtual protected float GetChildContentBottomMargin()
        {
            // Bottom margin handed to pushed edit screens so their content stays above the tab
            // bar; the event subclass overrides it with 0.
            return LayoutUtils.TAB_BAR_H;
        }

        virtual protected void ShowDeckRuleAlert()
        {
            // May be reached from the bar's info button before the list has loaded.
            if(TargetDeckList == null)
            {
                return;
            }
            // Shows the rule for the current type's info, which changes when the type is switched.
            AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
        }

        protected IEnumerator RetrieveDeckList()
        {
            // The fetch happens once per controller; later appears finish at once with the cached
            // validator.
            if (mDeckValidator != null)
            {
                yield break;
            }
            // Set only by the error callback, so the wait loop below can end without a validator.
            bool failed = false;
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, DeckValidator deckValidator) =>
            {
                mDeckValidator = deckValidator;
            }, (AppAPI sender, APIError apiError) =>
            {
                failed = true;
                // The error path unlocks here, and the completion routine in StartAppearTask
                // unlocks again.
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
            });
            MainScene.Instance.Lock(true);
            api.Send(mTargetDeckType, false, true);

            // Polls once per frame until the success callback assigns the validator or the error
            // callback reports a failure; on an API error the validator stays null.
            while (mDeckValidator == null && !failed) { yield return null; }
        }

        private void SetNavigationBarRightItemDeckType()
        {
            // The item starts with the current type and is updated in ChangeDeckType when the type
            // changes.
            var item = new NavigationBarRightItemDeckType(mTargetDeckType);
            //子ビューから親クラスのビューが見れないので別な方法でアクセスしなきゃ。。コード汚くなるよ。。。
            item.SetInfoSelectCallback(() => ShowDeckRuleAlert());
            // Tapping the title opens the deck type picker.
            item.SetTitleSelectCallback(() => PresendDeckGroupViewController());
            NavigationController.NavigationBar.SetRightItem(item);
        }

        private void PresendDeckGroupViewController()
        {
            // Clears any picker still open so only one exists; if the list has not loaded yet,
            // nothing opens.
            DestroyDeckGroupMenuViewController();
            if (mDeckValidator == null)
            {
                return;
            }
            // Paging stays disabled until the picker completes.
            mIsSwipable = false;
            mDeckGroupViewController = new DeckGroupViewController(CameraHelper.ModalLayer, mTargetDeckType, mDeckValidator);
            mDeckGroupViewController.CompleteCallback = () =>
            {
                mIsSwipable = true;
                // ChangeDeckType returns at once if the same type was picked, so closing without a
                // change only re-enables paging.
                ChangeDeckType(mDeckGroupViewController.ActiveDeckType);
                // The picker is destroyed only after its ActiveDeckType has been read.
                DestroyDeckGroupMenuViewController();
            };
            mDeckGroupViewController.Appear(true);
        }

        private void DestroyDeckGroupMenuViewController()
        {
            if (mDeckGroupViewController != null)
            {
                // Hides without animation before destroying, so the modal layer is cleared at
                // once.
                mDeckGroupViewController.Disappear(false);
                mDeckGroupViewController.Destroy();
                mDeckGroupViewController = null;
            }
        }

        private void ChangeDeckType(DeckType newDeckType)
        {
            // Choosing the current type again does nothing, which avoids a full rebuild.
            if (mTargetDeckType == newDeckType)
            {
                return;
            }
            mTargetDeckType = newDeckType;
            // The validator is switched first, so TargetDeckList already returns the new type's
            // list when AddChildren rebuilds the pages.
            mDeckValidator.ChangeTargetDeckType(newDeckType);
            AddChildren();
            
            // Assumes the right bar item installed in Appear is still present.
            var item = NavigationController.NavigationBar.GetRightBarItem<NavigationBarRightItemDeckType>();
            item.Update(mTargetDeckType);
            mDeckView_mc.ShowDeckTypeLabel(mTargetDeckType);
        }

        private void ShowTrialDeckHelpAlert(ICardDeck deck)
        {
            AlertsFactory.CreateTrialDeckDescription(CameraHelper.AlertLayer, deck);
        }

        private void AddDeckView()
        {
            // Unlocks input again here, because the deck view is added only after loading has
            // ended.
            MainScene.Instance.Unlock();
            RemoveDeckView();
            // The callbacks receive the current page when they fire, so they act on the deck shown
            // at that moment rather than the one shown when the view was built.
            mDeckView_mc = new DeckViewEdit((sender, selectedCard, isLongTouch) =>
            {
                // Converts the touched card's unique id into its index within the current deck;
                // pages are 1-based, deck indices 0-based.
                int targetCardIndex = TargetDeckList[CurrentHorizontalPage - 1].SearchIndexByUqId(selectedCard.UqId);

                // A long touch opens the card detail; a normal tap opens the single-card editor.
                if (isLongTouch)
                {
                    PresentCardDetailController(targetCardIndex);
                }
                else
                {
                    // The second callback below is deliberately empty and ignores that event.
                    PushEditCardViewController(CurrentHorizontalPage, targetCardIndex);
                }
            }, (deckView) => { },
            (deckView) =>
            {
                //カード編集画面へ推移
                PushEditCardsViewController(CurrentHorizontalPage);
            },
            (deckView) =>
            {
                //リーダー変更画面へ推移
                PushChangeLeaderViewController(CurrentHorizontalPage);
            },
            (deckView) =>
            {
                //デッキメニュー表示
                PresentDeckMenuViewController(CurrentHorizontalPage);
            },
            (deckView) =>
            {
                //デッキネーム変更ダイアログ表示
                ShowChangeDeckNameAlert(CurrentHorizontalPage);
            });
            //試用コマンドを表示
            mDeckView_mc.TrialHelpButtonCallback = ShowTrialDeckHelpAlert;
            // Added as page content so that it moves with the pager.
            AddPageContent(mDeckView_mc);

            Rect displayRect = DeckHelper.GetStandardDisplayRect();
            // Fits the view into the standard deck area before its y position is read for the page
            // control.
            mDeckView_mc.ContainInRect(displayRect);

            float pageControlY = mDeckView_mc.y;
            // Places the page control at the deck view's top edge after layout.
            SetPageControlY(pageControlY, 15f);
        }

        private void RemoveDeckView()
        {
            if (mDeckView_mc != null)
            {
                // Destroying the view and nulling the field lets AddDeckView, Disappear and
                // Destroy all call this safely.
                mDeckView_mc.Destroy();
                mDeckView_mc = null;
            }
        }

        private void PresentCardDetailController(int targetCardIndex)
        {
            // Paging is re-enabled by whichever close callback fires below.
            mIsSwipable = false;
            // The deck must be a mutable card model here; the cast gives null otherwise.
            MutableCardModel card = TargetDeckList[CurrentHorizontalPage - 1][targetCardIndex] as MutableCardModel;
            
            // Editable deck types get the full owned-card detail, where the card can be sold;
            // other types get a read-only detail.
            if (mDeckValidator.EditableTargetDeckType)
            {
                CardSpecialInfo cardSpecialInfo = TargetDeckList.GetCardSpecialInfo(card);

                PresentNavigatablePosessionCardDetail(card, cardSpecialInfo, true, mDeckValidator, (toContent, targetCard) => {
                    //カードがすでに他編組にある場合
                    EventDeckModalNavigationController nav = NavigationController as EventDeckModalNavigationController;
                    if (nav != null)
                    {
                        nav.DismissCallback(toContent);
                    }
                },
                (ImmutableCardModel saledCard) => {
                    mIsSwipable = true;
                    //編集対象から消去
                    if (saledCard != null)
                    {
                        mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                        ChangeDeck(CurrentHorizontalPage);
                    }
                    else
                    {
                        ChangeDeck(CurrentHorizontalPage);
                    }
                });
            }
            else
            {
                PresentOthersCardDetail(card, () => {
                    mIsSwipable = true;
                    ChangeDeck(CurrentHorizontalPage);
                });
            }
        }

        private void PushEditCardsViewController(int targetDeckNo)
        {
            // Non-editable deck types ignore the edit request, and the three push methods below
            // share this guard.
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }
            // Syncs the page with the requested deck before the child screen is built from it.
            CurrentHorizontalPage = targetDeckNo;
            DeckEditCardsViewController viewController = new DeckEditCardsViewController(mContainer_mc, mDeckValidator, CurrentHorizontalPage, GetChildContentBottomMargin());
            NavigationController.PushViewController(viewController);
        }

        private void PushEditCardViewController(int targetDeckNo, int selectedCardIndex)
        {
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }
            CurrentHorizontalPage = targetDeckNo;
            DeckEditCardViewController viewController = new DeckEditCardViewController(mContainer_mc, mDeckValidator, CurrentHorizontalPage, selectedCardIndex, GetChildContentBottomMargin());
            NavigationController.PushViewController(viewController);
        }

        private void PushChangeLeaderViewController(int targetDeckNo)
        {
            if (!mDeckValidator.EditableTargetDeckType)
            {
                return;
            }
            // The page is updated even when the usability check below rejects the leader change.
            CurrentHorizontalPage = targetDeckNo;

            //リーダー変更可どうかのチェック
            if (!TargetDeckList[CurrentHorizontalPage - 1].Usable())
            {
                AlertsFactory.CreateCantChangeLeader(CameraHelper.AlertLayer);
                return;
            }

            // Converts the deck view's position to global coordinates so that the leader screen
            // can line its layout up with the current deck.
            Vector2 deckPos = mDeckView_mc.parent.localToGlobal(new Vector2(mDeckView_mc.x, mDeckView_mc.y));
            DeckChangeLeaderViewController viewController = new DeckChangeLeaderViewController(mContainer_mc, mDeckValidator, CurrentHorizontalPage, mDeckView_mc.width, deckPos, mDeckView_mc.Asset.y);
            NavigationController.PushViewController(viewController);
        }

        private void PresentDeckMenuViewController(int targetDeckNo)
        {
            //メニュー操作中は編組はスワイプさせない
            mIsSwipable = false;

            //デッキメニュー表示
            mDeckMenuViewController = new DeckMenuViewController(CameraHelper.ModalLayer, TargetDeckList[targetDeckNo - 1], mDeckValidator.StockDeckStatus);
            mDeckMenuViewController.Appear(true);
            mDeckMenuViewController.SelectMenuCellCallback = (index, selectedInfo) =>
            {
                // Paging is re-enabled before the selection runs, so actions that open another
                // modal can disable it again.
                mIsSwipable = true;
                SelectDeckMenuCell(selectedInfo, targetDeckNo);
                DestroyDeckMenuViewController();
            };
            mDeckMenuViewController.CloseCallback = () =>
            {
                mIsSwipable = true;
                DestroyDeckMenuViewController();
            };
        }

        private void SelectDeckMenuCell(ISelectMenuInfo info, int targetDeckNo)
        {
            // Menu entries are told apart by their destination content; unknown entries do
            // nothing.
            switch (info.DestinationContent)
            {
                case Content.DECK_CLEAR:
                    ShowRemoveDeckConfirmAlert(targetDeckNo);
                    break;
                case Content.DECK_SAVE:
                    // Saving first asks for confirmation through the delegate, then opens the
                    // stock deck screen for the same deck.
                    mStockDeckDelegate.ShowDeckSaveAlert(mDeckValidator, TargetDeckList[targetDeckNo - 1], () => {
                        PresentStockDeckViewController(targetDeckNo);
                    });
                    break;
                case Content.DECK_RESTORE:
                    PresentStockDeckViewController(targetDeckNo);
                    break;
                case Content.DECK_CHANGE_NAME:
                    ShowChangeDeckNameAlert(targetDeckNo);
                    break;
                default:
                    break;
            }
        }

        private void DestroyDeckMenuViewController()
        {
            if (mDeckMenuViewController != null)
            {
                // Hides with animation, unlike the group picker, then destroys the menu and clears
                // the field.
                mDeckMenuViewController.Disappear(true);
                mDeckMenuViewController.Destroy();
                mDeckMenuViewController = null;
            }
        }

        private void ShowChangeDeckNameAlert(int deckNo)
        {
            // Declared before assignment so the callback can read the alert's entered name; the
            // callback only runs after the user answers, when alert is already set.
            InputDeckNameAlert alert = null;
            // Prefills the dialog with the deck's current name.
            string deckName = TargetDeckList[deckNo - 1].DeckName;
            alert = AlertsFactory.CreateChangeDeckName(CameraHelper.AlertLayer, deckName, (sender, index) =>
            {
                // Yes を選択したら
                if (sender.IsSelectPositive)
                {
                    // The negative choice leaves the name unchanged.
                    ChangeDeckName(deckNo, alert.DeckName);
                }
            });
        }

        private void ChangeDeckName(int deckNo, string newDeckName)
        {
            // Input stays locked until the server replies; each callback unlocks it.
            MainScene.Instance.Lock(true);
            var api = new ChangeDeckNameAPI(UserManager.Instance.Session);

            api.RegisterCallback(
                (AppAPI sender) =>
                {
                    MainScene.Instance.Unlock();
                    // The local model is renamed only after the server accepts, so a failed call
                    // leaves the old name showing.
                    TargetDeckList.ChangeDeckName(deckNo, newDeckName);
                    ChangeDeck(CurrentHorizontalPage);
                },
                (AppAPI sender, APIError apiError) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                    {
                    }, "關閉");
                }
            );

            // Sends the current type with the 1-based deck number and the new name.
            api.Send(mTargetDeckType, deckNo, newDeckName);
        }

        private void ShowRemoveDeckConfirmAlert(int deckNo)
        {
            // Guards against a menu action arriving before the list is loaded.
            if(TargetDeckList == null)
            {
                return;
            }
            CardDeckModel targetDeck = TargetDeckList[deckNo - 1];
            string deckName = targetDeck.DeckName;

            AlertsFactory.CreateRemoveDeckConfirm(CameraHelper.AlertLayer, deckName, (alert, index) =>
            {
                if (alert.IsSelectPositive)
                {
                    // Deletion happens only after the user confirms.
                    RemoveDeck(deckNo);
                }
            });
        }

        private void RemoveDeck(int no)
        {
            var api = new RemoveDeckAPI(UserManager.Instance.Session);

            api.RegisterCallback(
                (AppAPI sender, int deckNo) =>
                {
                    MainScene.Instance.Unlock();
                    // The list returns a new model for the cleared slot, and the validator is
                    // pointed at it so that later validation uses the emptied deck.
                    CardDeckModel newCardDeck = TargetDeckList.RemoveDeck(deckNo);
                    mDeckValidator.ChangeCardDeck(newCardDeck);
                    ChangeDeck(CurrentHorizontalPage);
                },
                (AppAPI sender, APIError apiError) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                    {
                    }, "關閉");
                }
            );

            MainScene.Instance.Lock(true);
            // The request is built from the deck on the current page.
            CardDeckModel targetDeck = TargetDeckList[CurrentHorizontalPage - 1];
            api.Send(targetDeck);
        }

        private void ChangeDeck(int no)
        {
            // Records the page for this type so that AddChildren returns to it, and saves it as
            // the last used deck number.
            mHorizontalPageHistory[TargetDeckList.Type] = CurrentHorizontalPage;
            DeckHelper.SaveLastUseDeckNo(TargetDeckList, CurrentHorizontalPage);

            // Redraws from the current page, not from the argument.
            CardDeckModel deck = TargetDeckList[CurrentHorizontalPage - 1];
            // Works out which rules the deck breaks, so the view can flag an incomplete deck.
            List<IncompleteDeckReason> incompleteReasons = deck.GetIncompleteReasons();
            mDeckView_mc.Update(deck);
            mDeckView_mc.CheckIncompleteDeck(incompleteReasons);
        }

        private void CheckTutorial()
        {
            // The leader tutorial applies only to normal decks.
            if (TargetDeckList.Type != DeckType.NORMAL)
            {
                return;
            }
            //リーダーカードロック無しに通常デッキを更新した場合は、リーダー編成を促す
            if (TutorialHelper.RequiredDeckLeader)
            {
                // The view's rectangles are in pager coordinates; subtracting the current page
                // offset gives where they appear on screen.
                Vector2 pageOffset = CurrentPageViewPosition;
                Rect leaderCardRect = mDeckView_mc.LeaderCardRect;
                leaderCardRect.position -= pageOffset;
                Rect deckRect = mDeckView_mc.DeckRect;
                deckRect.position -= pageOffset;
                TutorialDeckController.Create(CameraHelper.ModalLayer, leaderCardRect, deckRect, () =>
                {
                    mIsSwipable = true;
                });
                // Paging stays off until the tutorial's close callback runs.
                mIsSwipable = false;
            }
        }

        private void PresentStockDeckViewController(int targetDeckNo)
        {
            mIsSwipable = false;
            // The chosen stock deck is passed back through the callback and applied to the slot
            // that opened the screen.
            StockDeckModalNavigationController.Create(mDeckValidator, mDeckValidator.TargetDeckList[targetDeckNo - 1], (targetReadStockDeck) => {
                mIsSwipable = true;
                ApplyStockDeck(targetDeckNo, targetReadStockDeck);
            });
        }

        private void ApplyStockDeck(int targetDeckNo, IStockDeck sourceStockDeck)
        {
            // A null result means nothing was chosen, so the deck stays unchanged.
            if (sourceStockDeck == null)
            {
                return;
            }

            CardDeckModel cardDeck = TargetDeckList[targetDeckNo - 1];
            // The delegate loads the stock deck into the slot; a null loaded deck means loading
            // failed and nothing is redrawn.
            mStockDeckDelegate.LoadStockDeck(mDeckValidator, cardDeck, sourceStockDeck, (loadedCardDeck) =>
            {
                if(loadedCardDeck == null)
                {
                    return;
                }
                ChangeDeck(targetDeckNo);
            });
        }
    }

    /// <summary>
    /// Deck list shown before an event or special battle; the footer's finish button fires the
    /// completion callback, and a failed load reports it to the user and then completes.
    /// </summary>
    public class EventDeckListViewController : DeckListViewController
    {
        /// <summary>
        /// Set after the first successful build; later appears rebuild from the already loaded data
        /// without locking again.
        /// </summary>
        private bool mCompletedAppearTask;

        private PvPReadyType mPvPReadyType;
        private BattleAreaModel mBattleArea;
        /// <summary>
        /// Called at most once; Complete clears it after the call.
        /// </summary>
        private System.Action mCompleteCallback;

        /// <summary>
        /// Bottom bar with finish and battle-rule buttons; removed on Disappear and Destroy, and
        /// added again by CompleteAppearTask.
        /// </summary>
        private EditDeckViewFooter mFooter_mc;

        public EventDeckListViewController(DisplayObjectContainer container, DeckType targetDeckType, PvPReadyType pvpReadyType, BattleAreaModel battleArea, System.Action completeCallback) : base(container, targetDeckType)
        {
            mBattleArea = battleArea;
            mPvPReadyType = pvpReadyType;
            mCompleteCallback = completeCallback;  
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            // The footer is removed first, then the base removes the deck view.
            RemoveFooter();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveFooter();
            base.Destroy();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Order of checks: practice battle, then CB, then quest, then event area; anything
            // else uses the base style for the first deck type.
            if (PvPReadyHelper.IsPracticeBattle(mPvPReadyType))
            {
                return NavigationBarStyle.GREEN;
            }
            else if (mPvPReadyType == PvPReadyType.CB)
            {
                return NavigationBarStyle.THICK_ORANGE;
            }
            else if(mBattleArea != null)
            {
                if (mBattleArea.IsQuest)
                {
                    return NavigationBarStyle.BROWN;
                }
                else if (mBattleArea.IsEvent)
                {
                    return NavigationBarStyle.PURPLE;
                }
            }
            return base.PreferredNavigationBarStyle();
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            // Same order of checks as the bar style, so the icon and the color always match.
            if (PvPReadyHelper.IsPracticeBattle(mPvPReadyType))
            {
                return NavigationBarTitleIcon.PRACTICE;
            }
            else if (mPvPReadyType == PvPReadyType.CB)
            {
                return NavigationBarTitleIcon.CUSTOM_BATTLE;
            }
            else if (mBattleArea != null)
            {
                if (mBattleArea.IsQuest)
                {
                    return NavigationBarTitleIcon.QUEST;
                }
                else if (mBattleArea.IsEvent)
                {
                    return NavigationBarTitleIcon.EVENT;
                }
            }
            return base.PreferredNavigationBarTitleIcon();
        }

        protected override void StartAppearTask()
        {
            // The data is already loaded, so the page is rebuilt at once instead of starting a new
            // load.
            if (mCompletedAppearTask)
            {
                CompleteAppearTask();
                return;
            }
            
            MainScene.Instance.Lock(true);
            // The deck bundle (deck view, footer) is loaded before the deck list, and both finish
            // before the screen is built.
            RunAppearTask(LoadSwfBundles(LinkageSWF.DECK), RetrieveDeckList(), Routine.Func(() => {
                MainScene.Instance.Unlock();
                CompleteAppearTask();
            }));
        }

        protected override void AddChildren()
        {
            // This also runs on each type change, but the preference check below keeps the rule
            // alert to once per area.
            base.AddChildren();
            if (mBattleArea == null)
            {
                return;
            }
            //初回のデッキルールダイアログを表示
            if (mBattleArea.BattleType == BattleType.TOWER || mBattleArea.BattleType == BattleType.CUP || mBattleArea.IsCupColosseum)
            {
                // The battle area id is the key under which UserPrefs records that the alert was
                // shown.
                string rallyId = mBattleArea.Id;
                if (!UserPrefs.ExistEventDeckRuleAlert(rallyId))
                {
                    ShowDeckRuleAlert();
                    // Recorded right after showing, so the alert does not come back on later
                    // visits.
                    UserPrefs.SaveEventDeckRuleAlert(rallyId);
                }
            }

        }

        protected override float GetChildContentBottomMargin()
        {
            // The footer takes the tab bar's place, so pushed edit screens get no extra bottom
            // margin.
            return 0f;
        }

        private void CompleteAppearTask()
        {
            // Without a deck list, no page is built; the alert shows the area name when there is
            // one, and closing it ends the flow.
            if (TargetDeckList == null)
            {
                AlertsFactory.CreateCantRetrieveEventDeck(CameraHelper.AlertLayer, mBattleArea == null ? null : mBattleArea.Name, (sender, index) => {
                    Complete();
                });

                return;
            }

            AddChildren();
            AddFooter();
            // Set only on success, so a failed load is tried again on the next appear.
            mCompletedAppearTask = true;
        }

        private void AddFooter()
        {
            RemoveFooter();
            // The first button completes the flow; the second shows the battle rule.
            mFooter_mc = new EditDeckViewFooter(() => {
                Complete();
            }, () => {
                ShowBattleRuleAlert();
            });
            mView_mc.addChild(mFooter_mc);
        }

        private void RemoveFooter()
        {
            if (mFooter_mc != null)
            {
                // The footer is destroyed before it is detached from mView_mc.
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        private void Complete()
        {
            if (mCompleteCallback != null)
            {
                // Cleared after the call, so repeated finish presses or a failed load after
                // completion cannot fire it twice.
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }

        private void ShowBattleRuleAlert()
        {
            //ルールが指定されている場合は、そのルールを表示
            //通常バトル場編組の場合のみ
            if (mBattleArea != null && !string.IsNullOrEmpty(mBattleArea.Regulation) && TargetDeckList.Type == DeckType.NORMAL)
            {
                AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, true, mBattleArea.Regulation);
            }
            else
            {
                ShowDeckRuleAlert();
            }
        }
    }
}
