/*
 * Card box screen for choosing a card to evolve, built on the shared card box base with an
 * evolution-specific sort and thumbnails. On appear it drops the deck validator if a child screen
 * marked the shared result status dirty, so the deck list is fetched again, then adds the tab and
 * card box views and acts on any card requested through navigation options. A tap goes through an
 * evolve check alert, then to the evolution choice list when the card has more than one evolution,
 * or otherwise straight to the evolution screen with choice 0. A long touch opens card detail
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EvolutionCardBoxViewController : AbstractCardBoxViewController
    {
        /// <summary>
        /// Shared with every pushed evolution screen; when they mark it dirty, the deck reloads
        /// here on the next appear.
        /// </summary>
        private EvolutionStatusModel mResultStatus;
        /// <summary>
        /// Time passed to the evolution checks; it is reset on appear, after loading and on each
        /// long touch.
        /// </summary>
        private double mDisplayTime;

        public EvolutionCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL, null)
        {
            Content = Content.CARD_BOX_EVOLUTION_TOP;
            Title = "進化 棋子選擇";
            mResultStatus = new EvolutionStatusModel();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        protected override bool CanEvolutionFlagRequired()
        {
            return true;
        }

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            return CardSortInfoFactory.GetEvolutionCardBox(CurrentCardBoxStateType);
        }

        protected override void OnSelectCard(CardThumbnail thumb)
        {
            int index = thumb.Index;
            ImmutableCardModel card = thumb.Card;
            if (thumb.IsLongTouch) {
                mDisplayTime = APIClock.Instance.Now;
                PresentNavigatablePosessionCardDetail(
                    card as MutableCardModel, null, true, mDeckValidator,
                    (toContent, targetCard) => {
                        // nothing
                    },
                    (saledCard) => {
                        // A sold card is removed and all visible thumbnails reload, since indices
                        // shift; otherwise only the touched thumbnail reloads.
                        if (saledCard != null) {
                            RemoveCard(saledCard);
                            mCardBoxView_mc.ReloadVisibleThumbnails();
                        } else {
                            mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                        }
                    }
                );
            } else {
                PushNextViewControllerIfPossible(card);
            }
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);
            // A thumbnail is enabled only if its card has an evolution available at mDisplayTime.
            thumb.Enabled = EvolutionValidator.ExistEvolutionCard(thumb.Card, mDisplayTime);
            thumb.CanEvolutionType = thumb.Card.CanEvolutionType;
        }

        private void StartAppearTask()
        {
            // Checked before Reset clears the dirty state.
            if (mResultStatus.IsDirty) {
                mDeckValidator = null;
            }
            mResultStatus.Reset();
            mDisplayTime = APIClock.Instance.Now;
            MainScene.Instance.Lock(true);
            StopAppearTask();
            RunAppearTask(new IEnumerator[] {
                mDeckValidator == null ? RetrieveDeckList() : Routine.Empty(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    mDisplayTime = APIClock.Instance.Now;
                    AddViews();
                    CheckNavigationOptions();
                })
            });
        }

        private void AddViews()
        {
            AddTabView();
            AddCardBoxView();
        }

        private void CheckNavigationOptions()
        {
            if (CurrentNavigationOptions.CardUqId == null) {
                return;
            }
            // A card Id that isn't found in the box is ignored and leaves the options in place.
            int index = mDeckValidator.CardBox.SearchIndexByUqId(CurrentNavigationOptions.CardUqId);
            if (index < 0) {
                return;
            }
            PushNextViewControllerIfPossible(mDeckValidator.CardBox[index]);
            // Cleared so the same card is not pushed again on the next appear.
            CurrentNavigationOptions = null;
        }

        private void PushNextViewControllerIfPossible(ImmutableCardModel targetCard)
        {
            EvolutionValidator.ShowEvolveCardCheckAlertIfRequired(CameraHelper.AlertLayer, targetCard, mDisplayTime, (positive) => {
                if (!positive) {
                    return;
                }
                // Cleared before pushing so the next screens start from a fresh result.
                mResultStatus.Reset();
                MutableCardModel mutableCard = targetCard as MutableCardModel;
                // Counts evolutions available at mDisplayTime: two or more open the list to choose
                // from, and any other count goes straight to choice 0.
                if (mutableCard.GetEvolutionCardsCount(mDisplayTime) > 1) {
                    PushEvolutionCardListViewController(mutableCard);
                } else {
                    PushEvolutionViewController(mutableCard);
                }
            });
        }

        private void PushEvolutionViewController(MutableCardModel targetCard)
        {
            // Hides this view while the pushed screen shows in the same container.
            mView_mc.visible = false;
            EvolutionViewController controller = new EvolutionViewController(mContainer_mc, mDeckValidator, targetCard, 0, mResultStatus);
            NavigationController.PushViewController(controller);
        }

        private void PushEvolutionCardListViewController(MutableCardModel targetCard)
        {
            mView_mc.visible = false;
            EvolutionCardListViewController controller = new EvolutionCardListViewController(mContainer_mc, mDeckValidator, targetCard, mResultStatus);
            NavigationController.PushViewController(controller);
        }
    }
}
