/*
 * Shows the cards the user owns for the normal deck type, using the card-box base class for tabs,
 * sorting and thumbnails. On appear, the scene is locked while the deck list is fetched, then
 * unlocked before the tab and card box views are added. Selecting a thumbnail opens its detail. On
 * return, a sold card is removed and all visible thumbnails are reloaded; otherwise only the
 * selected thumbnail is reloaded.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Linq;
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

    public class PossessionCardBoxViewController : AbstractCardBoxViewController
    {
        public PossessionCardBoxViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            Content = Content.CARD_BOX_POSSESSION;
            Title = "所持棋";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;
            StartApperTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override CardSortInfo CreateCurrentCardSortInfo()
        {
            // The sort settings depend on the current card-box state type, so each state can sort
            // differently.
            return CardSortInfoFactory.GetPosessionCardBox(CurrentCardBoxStateType);
        }

        protected override void OnSelectCard(CardThumbnail thumb)
        {
            PresentCardDetail(thumb);
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            // Thumbnails get only the base update, with no disable reason set.
            UpdateThumbnail(thumb);
        }

        private void StartApperTask()
        {
            MainScene.Instance.Lock();
            StopAppearTask();
            // Views are added only after the deck list step ends, since the detail screen needs
            // mDeckValidator.
            RunAppearTask(
                RetrieveDeckList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddViews();
                })
            );
        }

        private void AddViews()
        {
            AddTabView();
            AddCardBoxView();
        }

        private void PresentCardDetail(CardThumbnail thumb)
        {
            PresentNavigatablePosessionCardDetail(
                thumb.Card as MutableCardModel,
                null,
                true,
                mDeckValidator,
                delegate (Content toContent, ImmutableCardModel targetCard)
                {
                },
                saledCard =>
                {
                    // A sale removes the card and shifts the thumbnails after it, so every visible
                    // one is reloaded; without a sale only the selected one may have changed.
                    if (saledCard != null)
                    {
                        RemoveCard(saledCard);
                        mCardBoxView_mc.ReloadVisibleThumbnails();
                    }
                    else
                    {
                        mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
                    }
                });
        }
    }
}
