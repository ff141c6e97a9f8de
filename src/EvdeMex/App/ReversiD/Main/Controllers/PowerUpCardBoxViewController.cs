/*
 * Lets the user pick a base card for power-up from the normal deck's card box. On appear, the deck
 * list is fetched only if none is held. The scene is then unlocked, a PowerUpValidator is built
 * from the deck validator, the views are added and any navigation options are applied. A short tap
 * pushes the power-up screen after the validator's check, and a long tap opens the card detail.
 * Navigation options carrying a card UqId push that card directly.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;

    public class PowerUpCardBoxViewController : AbstractCardBoxViewController
    {
        /// <summary>
        /// Set only after the validator's check allows the power-up, and handed to the pushed
        /// PowerUpViewController.
        /// </summary>
        private MutableCardModel mSelectedCard;
        /// <summary>
        /// Rebuilt on every appearance from the current mDeckValidator, after the deck-list step.
        /// </summary>
        private PowerUpValidator mPowerUpValidator;

        public PowerUpCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            Content = Content.CARD_BOX_POWER_UP_TOP;
            Title = "強化 基礎棋子選擇";
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            return CardSortInfoFactory.GetPowerUpCardBox(CurrentCardBoxStateType);
        }

        protected override void OnSelectCard(CardThumbnail thumb)
        {
            // The index is read before opening the detail so the callback reloads the thumbnail
            // that was tapped.
            int index = thumb.Index;
            ImmutableCardModel card = thumb.Card;

            if (thumb.IsLongTouch)
            {
                // 詳細
                PresentNavigatablePosessionCardDetail(card as MutableCardModel, null, true, mPowerUpValidator.DeckValidator,
                    delegate (Content toContent, ImmutableCardModel targetCard)
                    {
                    },
                    saledCard =>
                    {
                        // A sale shifts the thumbnails after the removed card, so all visible ones
                        // are reloaded; otherwise only the tapped one is.
                        if (saledCard != null)
                        {
                            RemoveCard(saledCard);
                            mCardBoxView_mc.ReloadVisibleThumbnails();
                        }
                        else
                        {
                            mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                        }
                    });
                // A long touch only shows the detail and never starts a power-up.
                return;
            }
            PushPowerUpTopViewControllerIfPossible(card);
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);
            // Runs after the base update so each thumbnail also carries the reason, if any, that
            // its card cannot be powered up.
            thumb.DisableReason = PowerUpValidator.GetPowerUpDisableReason(thumb.Card);
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock();
            StopAppearTask();
            RunAppearTask(
                mDeckValidator == null ? RetrieveDeckList() : Routine.Empty(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    mPowerUpValidator = new PowerUpValidator(mDeckValidator);
                    AddViews();
                    // The panel callback in AddViews also calls this; a successful push clears the
                    // options, so the later call finds nothing left to do.
                    CheckNavigationOptions();
                })
            );
        }

        private void AddViews()
        {
            AddTabView();
            AddCardBoxView();
            ShowLiliaNavPanelIfRequired(LiliaStatusBit.POWER_UP,
                () =>
                {
                    CheckNavigationOptions();
                });
        }

        private void CheckNavigationOptions()
        {
            // Nothing happens without an options object carrying a card UqId.
            if (CurrentNavigationOptions == null || CurrentNavigationOptions.CardUqId == null)
            {
                return;
            }
            
            int index = mDeckValidator.CardBox.SearchIndexByUqId(CurrentNavigationOptions.CardUqId);
            // A negative index means the card is not in the box, and the options are left in
            // place.
            if (index < 0)
            {
                return;
            }
            var card = mDeckValidator.CardBox[index];
            PushPowerUpTopViewControllerIfPossible(card);
            // Cleared after the push so the same card is not pushed again by a later check.
            CurrentNavigationOptions = null;
        }

        private void PushPowerUpTopViewControllerIfPossible(ImmutableCardModel card)
        {
            // The push happens only when the alert helper reports `possible` as true; otherwise
            // the callback returns with nothing selected.
            PowerUpValidator.ShowDisablePowerUpCheckAlertIfRequired(CameraHelper.AlertLayer, card, possible =>
            {
                if (!possible)
                {
                    return;
                }
                mSelectedCard = card as MutableCardModel;

                var viewController = new PowerUpViewController(mContainer_mc, mPowerUpValidator, mSelectedCard);
                NavigationController.PushViewController(viewController);
            });
        }
    }
}
