/*
 * Lets the user pick cards from the card box to sell and confirm the sale. The picked cards live
 * in mSaleCards and are mirrored in the bottom SaleStatusView. Each check or uncheck updates both
 * and re-checks the visible thumbnails through SaleValidator, which sets each thumbnail's disable
 * reason and checked mark. On appear it loads the deck list, builds the status bar, tabs and card
 * box, then preselects a card if the navigation options name one.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class SaleCardBoxViewController : AbstractCardBoxViewController
  {
    /// <summary>
    /// The cap on selected cards; UpdateCardBoxView shows the limit message at this count.
    /// </summary>
    private const float MAX_SALE_COUNT = 16f;
    /// <summary>
    /// Cards are matched by UqId, not by reference, when checking, unchecking or marking
    /// thumbnails.
    /// </summary>
    private List<ImmutableCardModel> mSaleCards = new List<ImmutableCardModel>();
    /// <summary>
    /// Created in AddStatusView and null after RemoveStatusView; its y sets the card box's bottom
    /// margin.
    /// </summary>
    private SaleStatusView mStatus_mc;

    public SaleCardBoxViewController(DisplayObjectContainer container)
      : base(container, DeckType.NORMAL, (DeckValidator) null)
    {
      this.Content = Content.CARD_BOX_SALE;
      this.Title = "販售";
    }

    public override void Appear(
      bool animated,
      Content destinationContent = Content.UNKNOWN,
      INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      this.StartAppearTask();
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      this.RemoveStatusView();
    }

    public override void Destroy() => base.Destroy();

    protected override float GetCardBoxBottomMargin()
    {
      // Reads the status view, so that view must exist; for example, with a stage height of 1136
      // and a status view y of 1000, the margin is 1136 − 1000 − 10 = 126.
      return LayoutUtils.STAGE_H - this.mStatus_mc.y - 10f;
    }

    protected override CardSortInfo CreateCurrentCardSortInfo()
    {
      return CardSortInfoFactory.GetSaleCardBox(this.CurrentCardBoxStateType);
    }

    protected override void OnSelectCard(CardThumbnail thumb)
    {
      // A long touch opens the card detail; a tap toggles the card in or out of the sale
      // selection.
      if (thumb.IsLongTouch)
        this.PresentCardDetail(thumb);
      else if (thumb.Checked)
        this.Uncheck(thumb.Card);
      else
        this.ConfirmThenCheck(thumb.Card);
    }

    protected override void DelegateAppearCard(int index, CardThumbnail thumb)
    {
      this.UpdateThumbnail(thumb);
    }

    private void StartAppearTask()
    {
      MainScene.Instance.Lock(true);
      // Any running appear task is stopped first, so repeated appears do not run two loads at
      // once.
      this.StopAppearTask();
      this.RunAppearTask(this.RetrieveDeckList(), Routine.Func((Action) (() =>
      {
        MainScene.Instance.Unlock();
        this.AddViews();
        this.CheckNavigationOptions();
      })));
    }

    private void AddViews()
    {
      // The status view is added before the card box because GetCardBoxBottomMargin reads its
      // position.
      this.AddStatusView();
      this.AddTabView();
      this.AddCardBoxView();
    }

    private void AddStatusView()
    {
      this.mStatus_mc = new SaleStatusView((Action<SaleStatusView>) (sender => this.ConfirmSale()), (Action<SaleStatusView>) (sender => this.ClearSaleCards()));
      this.AddToBottomCenter(this.mStatus_mc, 10f);
    }

    private void RemoveStatusView()
    {
      if (this.mStatus_mc == null)
        return;
      this.mStatus_mc.Destroy();
      this.mStatus_mc.parent.removeChild((DisplayObject) this.mStatus_mc);
      this.mStatus_mc = (SaleStatusView) null;
    }

    private void CheckNavigationOptions()
    {
      // Preselection happens only when the navigation options carry a card UqId.
      if (this.CurrentNavigationOptions.CardUqId == null)
        return;
      int index = this.mDeckValidator.CardBox.SearchIndexByUqId(this.CurrentNavigationOptions.CardUqId);
      // A UqId that is not in the card box gives an index below 0 and is ignored.
      if (index < 0)
        return;
      ImmutableCardModel card = this.mDeckValidator.CardBox[index];
      // Skips the confirm prompt and then clears the options, so the preselection runs once.
      this.ConfirmThenCheck(card, false);
      this.CurrentNavigationOptions = (INavigationOptions) null;
    }

    private void ConfirmSale()
    {
      new CardSaleDelegate().ComfirmSaleCards(this.mSaleCards, (Action<ImmutableDistRewardsModel>) (distRewards =>
      {
        // After a successful sale, each sold card is removed from the box, then the selection,
        // thumbnails and status view are cleared.
        foreach (ImmutableCardModel saleCard in this.mSaleCards)
          this.RemoveCard(saleCard);
        this.ClearSaleCards();
      }), (Action) (() => { }), (Action<APIError>) (apiError => { }));
    }

    private void ClearSaleCards()
    {
      this.mSaleCards.Clear();
      this.mCardBoxView_mc.ReloadVisibleThumbnails();
      this.mStatus_mc.ClearAll();
    }

    private void PresentCardDetail(CardThumbnail thumb)
    {
      this.PresentNavigatablePosessionCardDetail(thumb.Card as MutableCardModel, (CardSpecialInfo) null, true, this.mDeckValidator, (Action<Content, ImmutableCardModel>) ((toContent, targetCard) => { }), (Action<ImmutableCardModel>) (saledCard =>
      {
        if (saledCard != null)
        {
          this.Uncheck((ImmutableCardModel) saledCard);
          this.RemoveCard((ImmutableCardModel) saledCard);
          this.mCardBoxView_mc.ReloadVisibleThumbnails();
        }
        else
        {
          this.mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
          bool flag = this.mSaleCards.Any<ImmutableCardModel>((Func<ImmutableCardModel, bool>) (i => i.UqId == thumb.Card.UqId));
          if (!thumb.Card.IsProtect || !flag)
            return;
          this.Uncheck(thumb.Card);
        }
      }));
    }

    private void ConfirmThenCheck(ImmutableCardModel card, bool useConfirm = true)
    {
      // The validator decides, showing an alert when needed; the card is added only when it
      // reports the card as checkable.
      SaleValidator.ShowDisableSaleCheckAlertIfRequired(CameraHelper.AlertLayer, card, this.mSaleCards, this.mDeckValidator, useConfirm, (Action<bool>) (checkable =>
      {
        if (!checkable)
          return;
        this.Check(card);
      }));
    }

    private void Check(ImmutableCardModel newCard)
    {
      this.mSaleCards.Add(newCard);
      this.mStatus_mc.AddCard(newCard);
      this.UpdateCardBoxView();
    }

    private void Uncheck(ImmutableCardModel card)
    {
      // RemoveAll drops every entry with this UqId, so duplicates are cleared too.
      this.mSaleCards.RemoveAll((Predicate<ImmutableCardModel>) (i => i.UqId == card.UqId));
      this.mStatus_mc.RemoveCard(card);
      this.UpdateCardBoxView();
    }

    private void UpdateCardBoxView()
    {
      CardThumbnail[] visibleThumbnails = this.mCardBoxView_mc.GetVisibleThumbnails();
      int length = visibleThumbnails.Length;
      for (int index = 0; index < length; ++index)
        this.UpdateThumbnail(visibleThumbnails[index]);
      // Shows the limit message once the count reaches the cap; for example, 16 selected shows it
      // and 15 passes null, which clears it.
      this.mCardBoxView_mc.UpdateMessage(this.mSaleCards.Count >= MAX_SALE_COUNT ? "ErrorsMaxSelected_16" : null);
    }

    protected override void UpdateThumbnail(CardThumbnail thumb)
    {
      base.UpdateThumbnail(thumb);
      // The disable reason is recomputed against the current selection and validator each time, so
      // it follows every check and uncheck.
      CardDisableReason disableReason = SaleValidator.GetDisableReason(thumb.Card, this.mSaleCards, this.mDeckValidator);
      thumb.DisableReason = disableReason;
      thumb.Checked = this.mSaleCards.Any<ImmutableCardModel>((Func<ImmutableCardModel, bool>) (i => i.UqId == thumb.Card.UqId));
    }
  }
}
