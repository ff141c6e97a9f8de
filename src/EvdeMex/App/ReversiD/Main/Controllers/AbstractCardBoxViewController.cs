/*
 * Base controller for a card box screen. It owns a card box view, an optional tab strip, and one
 * state object per CardBoxStateType; each state keeps its own filter choices, sort and scroll
 * position. SetCardBoxState fetches or lazily creates the chosen state, syncs the tab, then
 * filters the full card list from mDeckValidator into mFilteredCardList, which the view reads back
 * through DelegateCardList. The sort and filter menus open as modal controllers whose completion
 * callbacks re-sort or re-filter that list. mDeckValidator must be set, by the constructor or by
 * RetrieveDeckList, before AddCardBoxView, because filtering reads every card from it.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using SakashoAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractCardBoxViewController : AppViewController
    {
        /// <summary>
        /// Source of all cards and of the target deck. It can be null until RetrieveDeckList
        /// succeeds; TargetDeckList returns null and TargetDeckType falls back to mTargetDeckType
        /// while it is null.
        /// </summary>
        protected DeckValidator mDeckValidator;
        /// <summary>
        /// Holds one state per type, created on first use in SetCardBoxState and then kept.
        /// Switching tabs away and back therefore returns the earlier filters, sort and scroll
        /// offset instead of starting fresh.
        /// </summary>
        protected Dictionary<CardBoxStateType, ICardBoxState> mCardBoxStates = new Dictionary<CardBoxStateType, ICardBoxState>();
        /// <summary>
        /// Null while no view is shown. AddCardBoxView replaces it and RemoveCardBoxView destroys
        /// it, so members that use it directly, such as UpdateVisibleThumbnails, need a view to
        /// exist.
        /// </summary>
        protected CardBoxView mCardBoxView_mc;

        /// <summary>
        /// The deck type given to the constructor. It is pushed into the validator on Appear and
        /// after RetrieveDeckList, and it picks the navigation bar style, subtitle and icon.
        /// </summary>
        private DeckType mTargetDeckType;
        /// <summary>
        /// The list the view displays. FilterCardBox replaces it, SortCardBox reorders it and
        /// RemoveCard deletes entries from it.
        /// </summary>
        private List<ImmutableCardModel> mFilteredCardList;
        private TabView mTab_mc;
        private CardSortMenuViewController mSortViewController;
        private MultiFilterViewController mFilterViewController;

        /// <summary>
        /// Subscribes to user data updates so the tab counters stay current; both Disappear and
        /// Destroy unsubscribe.
        /// </summary>
        public AbstractCardBoxViewController(DisplayObjectContainer container, DeckType targetDecKType, DeckValidator deckValidator = null)
            : base(container)
        {
            mDeckValidator = deckValidator;
            mTargetDeckType = targetDecKType;

            UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
        }

        /// <summary>
        /// Called with the tapped thumbnail; DelegateCreateCard wires each created thumbnail to it.
        /// </summary>
        protected abstract void OnSelectCard(CardThumbnail thumb);
        /// <summary>
        /// Called once per state type, when SetCardBoxState first creates that state. The result
        /// then has its saved sort restored before it is attached.
        /// </summary>
        protected abstract CardSortInfo CreateCurrentCardSortInfo();

        /// <summary>
        /// AddCardBoxView hands this to SetCardBoxState, so a type chosen earlier survives a
        /// rebuild of the view. UNKNOWN there is replaced by GetFirstCardBoxStateType.
        /// </summary>
        public CardBoxStateType CurrentCardBoxStateType { get; private set; }

        protected ICardBoxState CurrentCardBoxState { get; private set; }

        public CardDeckListModel TargetDeckList
        {
            get
            {
                if (mDeckValidator == null)
                {
                    return null;
                }
                return mDeckValidator.TargetDeckList;
            }
        }

        public DeckType TargetDeckType
        {
            get
            {
                if (mDeckValidator == null)
                {
                    return mTargetDeckType;
                }
                return mDeckValidator.TargetDeckType;
            }
        }

        /// <summary>
        /// Starts the shared thumbnail animation sync that Disappear and Destroy stop. It also
        /// re-applies the constructor's deck type to the validator, since RetrieveDeckList or an
        /// earlier screen may have left it pointing elsewhere.
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // アップデート開始
            CardThumbnailAnimationSync.Start();

            if (mDeckValidator != null)
            {
                mDeckValidator.ChangeTargetDeckType(mTargetDeckType);
            }
        }

        /// <summary>
        /// Teardown order: unsubscribe, destroy the views, stop the animation sync, close any open
        /// menus, then the base class. Each removal helper checks for null, so a later Destroy
        /// skips parts that are already gone.
        /// </summary>
        public override void Disappear(bool animated)
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

            RemoveCardBoxView();
            RemoveTabView();

            // アップデート終了
            CardThumbnailAnimationSync.Stop();

            DestroySortViewController();
            DestroyFilterViewController();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

            RemoveCardBoxView();
            RemoveTabView();

            // アップデート終了
            CardThumbnailAnimationSync.Stop();

            DestroySortViewController();
            DestroyFilterViewController();

            base.Destroy();
        }

        /// <summary>
        /// The shadow is hidden whenever a tab strip or a card box header is drawn under the bar.
        /// </summary>
        public override bool PreferredNavigationBarShadowHidden()
        {
            return CardBoxTabViewRequired() || CardBoxHeaderRequired();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyleUtils.GetStyle(mTargetDeckType);
        }

        public override string PreferredNavigationBarSubTitle()
        {
            return NavigationBarStyleUtils.GetSubTitle(mTargetDeckType);
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarStyleUtils.GetTitleIcon(mTargetDeckType);
        }

        protected override bool ContentNavigationBarShadowRequired()
        {
            return PreferredNavigationBarShadowHidden();
        }

        /// <summary>
        /// Sent as the second argument of DeckListAPI.Send in RetrieveDeckList; subclasses override
        /// it to change the request.
        /// </summary>
        protected virtual bool CanEvolutionFlagRequired()
        {
            return false;
        }

        /// <summary>
        /// Hook the view calls as a thumbnail appears at an index; empty here.
        /// </summary>
        protected virtual void DelegateAppearCard(int index, CardThumbnail thumb)
        {

        }

        /// <summary>
        /// Each created thumbnail forwards taps to OnSelectCard.
        /// </summary>
        protected virtual CardThumbnail DelegateCreateCard(int index)
        {
            var thumb = CardThumbnail.Create((sender) =>
            {
                OnSelectCard(sender);
            }, true, false);

            return thumb;
        }

        /// <summary>
        /// Returns the live field rather than a copy, so the view sees each later sort, filter or
        /// removal.
        /// </summary>
        protected List<ImmutableCardModel> DelegateCardList()
        {
            return mFilteredCardList;
        }

        /// <summary>
        /// Order matters: a type's position here is its tab index, both in the tab callback and in
        /// SetCardBoxState. The tab view has two tabs, and UpdateCardBoxTab fills index 0 with
        /// normal counts and index 1 with reinforce counts.
        /// </summary>
        protected virtual List<CardBoxStateType> GetDisplayableCardBoxStateTypeList()
        {
            return new List<CardBoxStateType>()
            {
                CardBoxStateType.NORMAL,
                CardBoxStateType.REINFORCE
            };
        }

        /// <summary>
        /// Returns the first displayable type, or UNKNOWN when the list is null or empty.
        /// </summary>
        protected virtual CardBoxStateType GetFirstCardBoxStateType()
        {
            List<CardBoxStateType> v = GetDisplayableCardBoxStateTypeList();
            if (v == null || v.Count == 0)
            {
                return CardBoxStateType.UNKNOWN;
            }
            return v[0];
        }

        /// <summary>
        /// Only NORMAL and REINFORCE map to a state object here; any other type yields null.
        /// </summary>
        protected virtual ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
        {
            switch (newCardBoxState)
            {
                case CardBoxStateType.NORMAL:
                    return new CardBoxNormalState();

                case CardBoxStateType.REINFORCE:
                    return new CardBoxReinforceState();

            }
            return null;
        }

        /// <summary>
        /// Builds filter options from the validator and the current state's checked indexes. For
        /// other types it returns null, and FilterCardBox then builds the table as if no filter
        /// were checked.
        /// </summary>
        protected virtual CardFilterInfoList CreateCurrentFilterInfoList()
        {
            switch (CurrentCardBoxStateType)
            {
                case CardBoxStateType.NORMAL:
                    return CardFilterFactory.CreateCardBox(mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, CardBoxStateType.NORMAL);

                case CardBoxStateType.REINFORCE:
                    return CardFilterFactory.CreateCardBox(mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, CardBoxStateType.REINFORCE);

            }
            return null;
        }

        /// <summary>
        /// Needs CurrentCardBoxState, so it only works after SetCardBoxState has run at least once.
        /// </summary>
        protected ICardSortInfo GetCurrentCardSortInfo()
        {
            return CurrentCardBoxState.CardSortInfo;
        }

        protected CardSort GetCurrentCardSort()
        {
            return GetCurrentCardSortInfo().CardSort;
        }

        protected virtual bool CardBoxTabViewRequired()
        {
            return true;
        }

        protected virtual bool CardBoxHeaderRequired()
        {
            return true;
        }

        protected virtual float GetContentTopMargin()
        {
            return LayoutUtils.NAV_BAR_H;
        }

        protected virtual float GetContentBottomMargin()
        {
            return LayoutUtils.TAB_BAR_H;
        }

        /// <summary>
        /// The card box starts below the tab strip when there is one, otherwise at the content top.
        /// </summary>
        protected virtual float GetCardBoxTopMargin()
        {
            if (CardBoxTabViewRequired())
            {
                return GetCardBoxTabViewMaxY();
            }
            return GetContentTopMargin();
        }

        protected virtual float GetCardBoxBottomMargin()
        {
            return GetContentBottomMargin();
        }

        /// <summary>
        /// The tab strip is 124 units tall before scaling; for example, a scale of 0.5 gives 62.
        /// </summary>
        protected float GetCardBoxTabViewHeight()
        {
            return 124 * GetResizedScale();
        }

        protected float GetCardBoxTabViewY()
        {
            return GetContentTopMargin();
        }

        /// <summary>
        /// Bottom edge of the tab strip, equal to its top plus its scaled height (NAV_BAR_H + 124 ×
        /// scale with the default margins).
        /// </summary>
        protected float GetCardBoxTabViewMaxY()
        {
            return GetCardBoxTabViewY() + GetCardBoxTabViewHeight();
        }

        protected float GetResizedScale()
        {
            return LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
        }

        /// <summary>
        /// Rectangle between the card box top margin and its bottom margin, which is where
        /// AddCardBoxView places the view.
        /// </summary>
        protected Rect GetCardBoxContentRect()
        {
            var rect = LayoutUtils.CalculateContentRect(GetCardBoxTopMargin(), GetCardBoxBottomMargin());
            return rect;
        }

        /// <summary>
        /// Removes any existing view first, so repeated calls never stack two views. Every delegate
        /// is wired before SetCardBoxState runs the first filter and table build.
        /// </summary>
        protected void AddCardBoxView()
        {
            RemoveCardBoxView();

            mCardBoxView_mc = new CardBoxView(GetCardBoxContentRect(), 0f);
            mCardBoxView_mc.HeaderHidden = !CardBoxHeaderRequired();
            mCardBoxView_mc.DelegateAppearCard = DelegateAppearCard;
            mCardBoxView_mc.DelegateCreateCard = DelegateCreateCard;
            mCardBoxView_mc.DelegateCardList = DelegateCardList;
            mCardBoxView_mc.DelegateCardSort = GetCurrentCardSort;

            mCardBoxView_mc.SelectSortCallback = delegate ()
            {
                OnSelectSortCallback();
            };

            mCardBoxView_mc.SelectFilterCallback = delegate ()
            {
                OnSelectFilterCallback();

            };
            // Inserting at index 0 keeps the card box beneath the tab strip and the bottom
            // buttons, which are added later with addChild.
            mView_mc.addChildAt(mCardBoxView_mc, 0);


            // Re-applies the current state type, restoring that state's filters and scroll offset,
            // or the first displayable type when none has been chosen yet.
            SetCardBoxState(CurrentCardBoxStateType);
        }

        /// <summary>
        /// Does nothing when the screen has no tab strip or the strip already exists, so it can be
        /// called more than once.
        /// </summary>
        protected void AddTabView()
        {
            if (!CardBoxTabViewRequired())
            {
                return;
            }

            if (mTab_mc != null)
            {
                return;
            }
            MovieClip tabIcon = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxTab");
            mTab_mc = new TabView(
                tabIcon,
                2,
                delegate (TabView sender, int newIndex)
                {
                    // The tab index is mapped to a state type through
                    // GetDisplayableCardBoxStateTypeList, so both must list types in the same
                    // order.
                    CardBoxStateType cardBoxState = GetDisplayableCardBoxStateTypeList()[newIndex];
                    SetCardBoxState(cardBoxState);

                }
            );

            mTab_mc.AddTabCurrentStatusValueText(NumberStyle.CREAM100);

            mTab_mc.UpdateBaseLayerToTop();
            mView_mc.addChild(mTab_mc);
            // The strip is scaled first, then centred using its scaled width. For example, a stage
            // width of 640 and a scaled width of 600 give x = 20. Its y matches
            // GetCardBoxTabViewY, so the card box begins just below it.
            mTab_mc.scaleY = mTab_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mTab_mc.x = ((float)LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
            mTab_mc.y = GetCardBoxTabViewY();


            // Fills the counters right away instead of waiting for the next user data event.
            UpdateCardBoxTab();
        }

        protected void RemoveTabView()
        {
            if (mTab_mc == null)
            {
                return;
            }

            mTab_mc.Destroy();
            mView_mc.removeChild(mTab_mc);
            // The reference is cleared so that AddTabView can build a new strip later.
            mTab_mc = null;
        }

        protected void UpdateCardBoxTab()
        {
            if (mTab_mc == null)
            {
                return;
            }

            // Each tab shows its current card count against the shared MaxBoxSlot, for example 80
            // of 100 normal cards and 12 of 100 reinforce cards.
            mTab_mc.UpdateCurrentStatusValueTextAt(0, UserManager.Instance.User.CurrentNormalCard, UserManager.Instance.User.MaxBoxSlot);
            mTab_mc.UpdateCurrentStatusValueTextAt(1, UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot);
        }

        /// <summary>
        /// Refreshes flags only on the thumbnails currently on screen; off-screen ones are not
        /// touched here.
        /// </summary>
        protected void UpdateVisibleThumbnails()
        {
            var visibleThumbs = mCardBoxView_mc.GetVisibleThumbnails();
            foreach (var thumb in visibleThumbs)
            {
                UpdateThumbnail(thumb);
            }
        }

        /// <summary>
        /// Needs mDeckValidator for the leader check. The helper and favorite flags come from the
        /// current user's lists.
        /// </summary>
        protected virtual void UpdateThumbnail(CardThumbnail thumb)
        {
            thumb.IsHelperCard = UserManager.Instance.User.Helper.IsExist(thumb.Card);
            thumb.IsLeaderCard = mDeckValidator.IsUsingLeaderCard(thumb.Card);
            thumb.IsFavoriteCard = UserManager.Instance.User.Favorite.IsExist(thumb.Card);
        }

        /// <summary>
        /// Deletes every entry with the card's UqId from both the displayed list and the validator.
        /// A null card is ignored, and the view is not reloaded here.
        /// </summary>
        protected void RemoveCard(ImmutableCardModel card)
        {
            if (card == null)
            {
                return;
            }
            if (mFilteredCardList != null)
            {
                mFilteredCardList.RemoveAll(c => c.UqId == card.UqId);
            }

            if (mDeckValidator != null)
            {
                mDeckValidator.RemoveCardByUqId(card.UqId);
            }
        }

        /// <summary>
        /// Coroutine that sends the deck list request, then yields one frame at a time until the
        /// success callback clears waiting, and finally waits 0.1 seconds. Success replaces
        /// mDeckValidator and points it at this screen's deck type. On error the main scene lock is
        /// released and an API error alert is shown.
        /// </summary>
        protected IEnumerator RetrieveDeckList()
        {
            bool waiting = true;

            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                delegate (AppAPI sender, DeckValidator deckValidator)
                {
                    waiting = false;
                    mDeckValidator = deckValidator;
                    mDeckValidator.ChangeTargetDeckType(mTargetDeckType);
                },
                delegate (AppAPI sender, APIError apiError)
                {
                    // 失敗したらロックを解除する
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
                }
            );

            api.Send(mTargetDeckType, CanEvolutionFlagRequired(), false);

            while (waiting)
            {
                yield return null;
            }

            yield return new UnityEngine.WaitForSeconds(0.1f);
        }

        /// <summary>
        /// Adds target to the view, scales it, centres it horizontally and sets its bottom above
        /// the content bottom margin plus a scaled offset. Width and height are read after scaling.
        /// For example, with STAGE_H 1136, a height of 100, a margin of 98 and an offset of 10 at
        /// scale 0.5, y = 1136 − 100 − 98 − 5 = 933.
        /// </summary>
        protected void AddToBottomCenter(AppDisplayObjectContainer target_mc, float offsetMarginBottom = 10)
        {
            mView_mc.addChild(target_mc);
            float resizedScale = GetResizedScale();
            target_mc.scaleX = target_mc.scaleY = resizedScale;
            target_mc.x = (LayoutUtils.STAGE_W - target_mc.width) * 0.5f;
            target_mc.y = LayoutUtils.STAGE_H - target_mc.height - GetContentBottomMargin() - offsetMarginBottom * resizedScale;
        }

        /// <summary>
        /// Re-applies the current sort and refreshes only the visible thumbnails instead of
        /// rebuilding the table.
        /// </summary>
        protected void ResortCardBox()
        {
            SortCardBox(GetCurrentCardSort(), false);
        }

        private List<ImmutableCardModel> GetCardBoxAllCardList()
        {
            return mDeckValidator.GetAllCardList();
        }

        /// <summary>
        /// Opens the sort menu on the modal layer with the current state's sort choices. On
        /// completion it re-sorts only when the choice changed, reloading the whole table, and then
        /// always destroys the menu.
        /// </summary>
        private void OnSelectSortCallback()
        {
            mSortViewController = new CardSortMenuViewController(CameraHelper.ModalLayer, GetCurrentCardSortInfo().List, GetCurrentCardSort());
            mSortViewController.Appear(true);
            mSortViewController.CompleteCallback = delegate ()
            {
                CardSort nextCardSort = mSortViewController.ActiveCardSort;
                if (nextCardSort != GetCurrentCardSort())
                {
                    SortCardBox(nextCardSort, true);
                }
                DestroySortViewController();
            };
        }

        /// <summary>
        /// The menu edits filterInfo. When it reports a change, the checked indexes are saved into
        /// the current state and the list is re-filtered, scrolling to the top. The menu is
        /// destroyed either way.
        /// </summary>
        private void OnSelectFilterCallback()
        {
            CardFilterInfoList filterInfo = CreateCurrentFilterInfoList();
            mFilterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, filterInfo);
            mFilterViewController.Appear(true);
            mFilterViewController.CompleteCallback = delegate ()
            {
                if (mFilterViewController.IsUpdatedState())
                {
                    CurrentCardBoxState.SetCheckedFilterList(filterInfo.GetCheckedIndexList());
                    FilterCardBox(true);
                }
                DestroyFilterViewController();
            };
        }

        /// <summary>
        /// The filter menu is made to disappear before it is destroyed, whereas the sort menu is
        /// only destroyed.
        /// </summary>
        private void DestroyFilterViewController()
        {
            if (mFilterViewController != null)
            {
                mFilterViewController.Disappear(true);
                mFilterViewController.Destroy();
                mFilterViewController = null;
            }
        }

        private void DestroySortViewController()
        {
            if (mSortViewController != null)
            {
                mSortViewController.Destroy();
                mSortViewController = null;
            }
        }

        private void RemoveCardBoxView()
        {
            if (mCardBoxView_mc != null)
            {
                mCardBoxView_mc.Destroy();
                mView_mc.removeChild(mCardBoxView_mc);
                mCardBoxView_mc = null;
            }
        }

        /// <summary>
        /// Stores the scroll offset in the current state, which lets FilterCardBox restore it after
        /// a tab switch.
        /// </summary>
        private void DelegateScroll(float now)
        {
            CurrentCardBoxState.ScrollY = now;
        }

        /// <summary>
        /// Stores the new sort in the state's sort info, then has the state reorder the existing
        /// filtered list without re-filtering. isReloadTable chooses between a full reload and a
        /// refresh of the visible thumbnails.
        /// </summary>
        private void SortCardBox(CardSort newCardSort, bool isReloadTable)
        {
            ICardSortInfo cardSortInfo = GetCurrentCardSortInfo();
            cardSortInfo.CardSort = newCardSort;

            mFilteredCardList = CurrentCardBoxState.Sort(cardSortInfo.CardSort, mFilteredCardList);
            if (isReloadTable)
            {
                mCardBoxView_mc.ReloadTable();
            }
            else
            {
                mCardBoxView_mc.ReloadVisibleThumbnails();
            }
        }

        private void FilterCardBox(bool scrollToTop = false)
        {
            CardFilterInfoList currentFilterInfoList = CreateCurrentFilterInfoList();
            // Re-filters from the validator's full card list, sorted with the current sort,
            // replacing the previous filtered list.
            mFilteredCardList = CurrentCardBoxState.Filter(GetCurrentCardSort(), currentFilterInfoList, GetCardBoxAllCardList());
            // The scroll callback is detached while the table is rebuilt, so scroll changes made
            // during the build do not overwrite the saved ScrollY that is restored just below.
            mCardBoxView_mc.ScrollCallback = null;
            bool isExist = currentFilterInfoList != null && currentFilterInfoList.IsExistCheckedFilter();
            mCardBoxView_mc.BuildTable(isExist);
            mCardBoxView_mc.ScrollCallback = DelegateScroll;
            if (scrollToTop)
            {
                mCardBoxView_mc.ScrollToTop();
            }
            else
            {
                mCardBoxView_mc.ScrollTo(CurrentCardBoxState.ScrollY);
            }

        }

        /// <summary>
        /// Switches to a state type. UNKNOWN becomes the first displayable type; an existing state
        /// is reused, otherwise one is created and given a restored sort. The tab is synced, then
        /// the list is re-filtered without scrolling to the top. For example, going NORMAL →
        /// REINFORCE → NORMAL brings back NORMAL's filters and scroll offset.
        /// </summary>
        private void SetCardBoxState(CardBoxStateType newStateType)
        {
            if (newStateType == CardBoxStateType.UNKNOWN)
            {
                newStateType = GetFirstCardBoxStateType();
            }
            CurrentCardBoxStateType = newStateType;

            ICardBoxState cardBoxState = null;
            if (mCardBoxStates.ContainsKey(CurrentCardBoxStateType))
            {
                cardBoxState = mCardBoxStates[CurrentCardBoxStateType];
            }
            if (cardBoxState == null)
            {
                CurrentCardBoxState = cardBoxState = CreateCardBoxState(CurrentCardBoxStateType);
                mCardBoxStates[newStateType] = cardBoxState;

                CardSortInfo cardSortInfo = CreateCurrentCardSortInfo();
                cardSortInfo.RestoreCardSort();
                CurrentCardBoxState.CardSortInfo = cardSortInfo;
            }
            else
            {
                CurrentCardBoxState = cardBoxState;
            }

            if (mTab_mc != null)
            {
                // IndexOf returns −1 for a type that is not displayable; the tab is then left
                // unchanged.
                int index = GetDisplayableCardBoxStateTypeList().IndexOf(CurrentCardBoxStateType);
                if (index >= 0)
                {
                    mTab_mc.Update(index);
                }
            }

            FilterCardBox(false);
        }

        /// <summary>
        /// Only the tab counters react to user data changes; the card list itself is not refreshed
        /// here.
        /// </summary>
        private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
        {
            UpdateCardBoxTab();
        }
    }
}
