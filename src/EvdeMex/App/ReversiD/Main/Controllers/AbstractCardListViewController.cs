/*
 * Base controller for a card list screen with a single sort, filter and scroll state. The
 * constructor builds that state, restores its saved sort and creates the filter list, while
 * subclasses supply the cards through GetAllCardList. AddCardBoxView builds the view, wires its
 * callbacks and filters the cards into mFilteredCardList, which the view reads back. The sort and
 * filter menus open as modal controllers; on completion they re-sort or re-filter and rebuild the
 * table.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractCardListViewController : AppViewController
    {
        protected CardBoxView mCardBoxView_mc;

        /// <summary>
        /// The list the view displays. Filter replaces it and Sort reorders it.
        /// </summary>
        private List<ImmutableCardModel> mFilteredCardList;
        /// <summary>
        /// The single state: sort info and saved scroll offset.
        /// </summary>
        private ICardBoxState mCardBoxState;
        /// <summary>
        /// Kept for the controller's lifetime, so checked filters persist between openings of the
        /// filter menu.
        /// </summary>
        private CardFilterInfoList mFilterInfoList;

        /// <summary>
        /// The overridable factory methods run from this base constructor, before any subclass
        /// constructor body, so their overrides cannot rely on subclass fields set there.
        /// </summary>
        public AbstractCardListViewController(DisplayObjectContainer container)
            : base(container)
        {
            mCardBoxState = CreateCardBoxState();
            mCardBoxState.CardSortInfo = CreateCardSortInfo();
            mCardBoxState.CardSortInfo.RestoreCardSort();
            mFilterInfoList = CreateCardFilterInfoList();
        }

        #region AppViewController

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // 下層画面は隠す
            NavigationController.NavigationBar.HiddenDetail = true;
        }

        /// <summary>
        /// Only the card box view is removed here; the state and filter list are kept for a later
        /// AddCardBoxView.
        /// </summary>
        public override void Disappear(bool animated)
        {
            RemoveCardBoxView();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveCardBoxView();

            base.Destroy();
        }

        public override bool PreferredNavigationBarShadowHidden()
        {
            return true;
        }

        #endregion
        protected abstract CardSortInfo CreateCardSortInfo();

        protected abstract CardFilterInfoList CreateCardFilterInfoList();

        protected abstract List<ImmutableCardModel> GetAllCardList();

        /// <summary>
        /// Passed to CardBoxView as its second argument; the card box controller passes 0 instead.
        /// </summary>
        protected virtual float GetPieceLoadMaxDelaySeconds()
        {
            return 1f;
        }

        protected virtual ICardBoxState CreateCardBoxState()
        {
            return new CardBoxState();
        }

        protected virtual void OnSelectCard(CardThumbnail thumbnail)
        {
        }

        protected virtual void DelegateAppearCard(int index, CardThumbnail thumbnail)
        {

        }

        /// <summary>
        /// Returns the live field, so the view sees each later sort or filter.
        /// </summary>
        protected virtual List<ImmutableCardModel> DelegateCardList()
        {
            return mFilteredCardList;
        }

        protected virtual CardSort DelegateCardSort()
        {
            return mCardBoxState.CardSortInfo.CardSort;
        }

        /// <summary>
        /// Each created thumbnail forwards taps to OnSelectCard.
        /// </summary>
        protected virtual CardThumbnail DelegateCreateCard(int index)
        {
            var thumb = CardThumbnail.Create((sender) =>
            {
                OnSelectCard(sender);
            }, false, false);

            return thumb;
        }

        /// <summary>
        /// Saves the offset so a rebuild without scroll-to-top can return to it.
        /// </summary>
        protected virtual void DelegateScroll(float value)
        {
            mCardBoxState.ScrollY = value;
        }

        /// <summary>
        /// Returns null when no list exists yet or the index is out of range; for example, index 5
        /// in a 5-card list gives null.
        /// </summary>
        protected ImmutableCardModel GetCardAt(int index)
        {
            if (mFilteredCardList == null)
            {
                return null;
            }
            if (index < 0 || index >= mFilteredCardList.Count)
            {
                return null;
            }
            return mFilteredCardList[index];
        }

        /// <summary>
        /// Removes any existing view first, wires the delegates, then filters with scrollToTop
        /// false so the saved scroll offset is restored.
        /// </summary>
        protected void AddCardBoxView()
        {
            RemoveCardBoxView();

            mCardBoxView_mc = new CardBoxView(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, GetPieceLoadMaxDelaySeconds());
            mView_mc.addChild(mCardBoxView_mc);

            mCardBoxView_mc.DelegateAppearCard = DelegateAppearCard;
            mCardBoxView_mc.DelegateCardList = DelegateCardList;
            mCardBoxView_mc.DelegateCardSort = DelegateCardSort;
            mCardBoxView_mc.DelegateCreateCard = DelegateCreateCard;

            mCardBoxView_mc.SelectSortCallback = delegate ()
            {
                OnSelectSortCallback();
            };

            mCardBoxView_mc.SelectFilterCallback = delegate ()
            {
                OnSelectFilterCallback();
            };


            Filter(false);
        }

        protected void RemoveCardBoxView()
        {
            if (mCardBoxView_mc != null)
            {
                mCardBoxView_mc.Destroy();
                mView_mc.removeChild(mCardBoxView_mc);
                mCardBoxView_mc = null;
            }
        }

        /// <summary>
        /// The menu is captured in its own completion callback rather than held in a field. It
        /// re-sorts only when the choice changed, and is then made to disappear and destroyed.
        /// </summary>
        private void OnSelectSortCallback()
        {
            var controller = new CardSortMenuViewController(CameraHelper.ModalLayer, mCardBoxState.CardSortInfo.List, mCardBoxState.CardSortInfo.CardSort);
            controller.Appear(true);
            controller.CompleteCallback = delegate ()
            {
                CardSort nextCardSort = controller.ActiveCardSort;
                if (nextCardSort != mCardBoxState.CardSortInfo.CardSort)
                {
                    Sort(nextCardSort);
                }
                controller.Disappear(false);
                controller.Destroy();
            };
        }

        /// <summary>
        /// mFilterInfoList is handed to the menu directly and nothing is copied back, so Filter
        /// reads whatever the menu changed in it.
        /// </summary>
        private void OnSelectFilterCallback()
        {
            var controller = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
            controller.Appear(true);
            controller.CompleteCallback = delegate ()
            {
                if (controller.IsUpdatedState())
                {
                    Filter();
                }
                controller.Disappear(false);
                controller.Destroy();
            };
        }

        /// <summary>
        /// Stores the new sort, reorders the current filtered list without re-filtering, and
        /// rebuilds the table scrolled to the top.
        /// </summary>
        private void Sort(CardSort cardSort)
        {
            mCardBoxState.CardSortInfo.CardSort = cardSort;
            mFilteredCardList = CardSortHelper.Sort(mFilteredCardList, mCardBoxState.CardSortInfo.CardSort);

            UpdateCardBoxView(true);
        }

        /// <summary>
        /// Re-filters the full list with the current sort. It scrolls to the top unless told
        /// otherwise, as AddCardBoxView does.
        /// </summary>
        private void Filter(bool scrollToTop = true)
        {
            List<ImmutableCardModel> allCardList = GetAllCardList();
            mFilteredCardList = mFilterInfoList.Filter(allCardList, mCardBoxState.CardSortInfo.CardSort);

            UpdateCardBoxView(scrollToTop);
        }

        private void UpdateCardBoxView(bool scrollToTop)
        {
            // The scroll callback is detached during BuildTable, so scroll changes made while the
            // table is rebuilt do not overwrite the saved ScrollY used below.
            mCardBoxView_mc.ScrollCallback = null;
            mCardBoxView_mc.BuildTable(mFilterInfoList.IsExistCheckedFilter());
            mCardBoxView_mc.ScrollCallback = DelegateScroll;

            if (scrollToTop)
            {
                mCardBoxView_mc.ScrollToTop();
            }
            else
            {
                mCardBoxView_mc.ScrollTo(mCardBoxState.ScrollY);
            }
        }
    }
}
