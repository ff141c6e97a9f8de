/*
 * Runs a deck-editing screen that swaps one card of a deck for another. All edits go to a mutable
 * copy of the target deck, so tapping a card in the card box only changes that copy and refreshes
 * the status view's totals and complete button. Pressing complete checks cost and deck assist,
 * pops without a request if the original card is still chosen, and otherwise sends the copy to the
 * server, handing it to the deck validator only on success. Long-touching a card opens its detail,
 * where selling a card also removes it from the copy.
 */
using System;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class DeckEditCardViewController : DeckAssistableViewController
	{
		private ImmutableCardModel mSelectedCard;
		private ImmutableCardModel mOriginalCard;

		private SwitchCardStatusView mStatus_mc;

		public DeckEditCardViewController (pumpkin.display.DisplayObjectContainer container,
			DeckValidator deckValidator,
			int targetDeckNo, int selectedCardIndex,
			float bottomMargin) : base(container, deckValidator, bottomMargin)
		{
			Content = global::Content.DECK_EDIT;
			Title = "棋子變更";

			// targetDeckNo counts from 1, so deck 1 is index 0; the card at selectedCardIndex
			// starts out as both the original and the selected card.
			this.mOriginalCard = this.mSelectedCard = TargetDeckList [targetDeckNo - 1] [selectedCardIndex];
			this.mTmpEditingDeck = TargetDeckList [targetDeckNo - 1].MutableCopy ();
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			StartAppearTask ();
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);

			RemoveStatusView ();
		}

		protected override float GetCardBoxBottomMargin ()
		{
			// The card box ends where the status view begins, so this needs mStatus_mc from
			// AddStatusView and cannot run after Disappear sets it to null.
			return LayoutUtils.STAGE_H - this.mStatus_mc.y;
		}

		protected override void OnSelectCard (CardThumbnail thumb)
		{
			if (thumb.IsLongTouch) {
				PresentDetail (thumb);
				return;
			}
			// Tapping the card that is already selected changes nothing.
			if (this.mSelectedCard != null && thumb.Card.UqId == this.mSelectedCard.UqId) {
				return;
			}

			if (thumb.DisableReason != CardDisableReason.OK) {
				ShowDisableReasonAlert (thumb.DisableReason, thumb.Card);
				return;
			}

			// A copy that is not usable gets the tapped card added; otherwise it replaces the
			// current selection.
			if (!this.mTmpEditingDeck.Usable ()) {
				this.mTmpEditingDeck.AddCard (thumb.Card);
			} else {
				this.mTmpEditingDeck.ReplaceCard (this.mSelectedCard, thumb.Card);
			}

			this.mSelectedCard = thumb.Card;

			UpdateStatus ();
		}

		protected override void DelegateAppearCard (int index, CardThumbnail thumb)
		{
			UpdateThumbnail (thumb);

			thumb.IsLeaderCard = thumb.Card.UqId == this.mTmpEditingDeck.LeaderCardUqId;
			thumb.DisableReason = ValidateSelectable (this.mSelectedCard, thumb.Card);

			// Only the current selection shows as checked.
			thumb.Checked = (this.mSelectedCard != null && thumb.Card.UqId == this.mSelectedCard.UqId);

			// Decks that are not normal show per-card special info on each thumbnail.
			if (!this.TargetDeckList.IsNormal) {
				thumb.UpdateSpecialInfo (this.TargetDeckList.GetCardSpecialInfo (thumb.Card));
			}
		}

		protected override void UpdateDeckAssist (IDeckAssist newAssist)
		{
			base.UpdateDeckAssist (newAssist);

			UpdateVisibleThumbnails ();
			UpdateStatus ();
		}

		//Helper

		private void StartAppearTask ()
		{
			// Views must exist before UpdateStatus, which writes to both the status view and the
			// card box.
			AddViews ();

			UpdateStatus ();
			AddDeckAssistButtonIfRequired ();
		}

		private void AddViews ()
		{
			AddStatusView ();
			AddTabView ();
			AddCardBoxView ();
		}

		//Helper - status

		private void AddStatusView ()
		{
			this.mStatus_mc = new SwitchCardStatusView (CompleteDeck);
			this.mStatus_mc.SetOriginalCard (this.mOriginalCard);
			AddToBottomCenter (this.mStatus_mc, 10.0f);
		}

		private void RemoveStatusView ()
		{
			if (this.mStatus_mc == null) {
				return;
			}

			this.mStatus_mc.Destroy ();
			this.mStatus_mc.parent.removeChild (this.mStatus_mc);
			this.mStatus_mc = null;
		}

		//Helper - complete

		private void CompleteDeck ()
		{
			if (!ValidateCost ()) {
				ShowCostOverAlert ();
				return;
			}
			if (!ValidateDeckAssist ()) {
				ShowInvalidAssistDeckAlert ();
				return;
			}
			// With no selection, or with a selection whose UqId matches the original card, nothing
			// was changed, so the screen just pops.
			if (this.mSelectedCard == null || this.mOriginalCard != null && this.mSelectedCard.UqId == this.mOriginalCard.UqId) {
				this.NavigationController.PopViewController ();
				return;
			}
			RegisterEditDeck ();
		}

		private void RegisterEditDeck ()
		{
			SetDeckAPI api = new SetDeckAPI (UserManager.Instance.Session);
			api.RegisterCallback ((AppAPI sender, CardDeckModel deck) => {
				// Both callbacks unlock, undoing the Lock taken before Send.
				MainScene.Instance.Unlock ();

				// The validator gets the edited copy only after the server accepts it.
				this.mDeckValidator.ChangeCardDeck (this.mTmpEditingDeck);
				this.NavigationController.PopViewController ();
			}, (AppAPI sender, APIError apiError) => {
				MainScene.Instance.Unlock ();

				AlertsFactory.CreateAPIError (
					CameraHelper.AlertLayer, 
					apiError, 
					(IAlert alert, int index) => {
						// The screen pops only for statuses counted as cancelable set-deck errors;
						// for others the user stays and can retry.
						bool isCanceled = APIStatusHelper.IsSetDeckCancelableError (apiError.Status);
						if (isCanceled) {
							this.NavigationController.PopViewController ();
						}
					},
					"關閉"
				);
			});

			MainScene.Instance.Lock (true);

			api.Send (this.mTmpEditingDeck);
		}

		private void UpdateStatus ()
		{
			// When the selection is still the same object as the original, the status view gets
			// null so it shows no swap.
			ImmutableCardModel selectedCard = this.mSelectedCard == this.mOriginalCard ? null : this.mSelectedCard;
			this.mCardBoxView_mc.ReloadVisibleThumbnails ();

			this.mStatus_mc.Update (
				selectedCard,
				this.mTmpEditingDeck.GetHPTotal (),
				this.mTmpEditingDeck.GetCostTotal (),
				this.mTmpEditingDeck.GetAttackTotal (),
				this.mActiveDeckAssist.AssistCost
			);
			this.mStatus_mc.EnableCompleteButton (ValidateCompleteButton ());
		}

		private void PresentDetail (CardThumbnail thumb)
		{
			var thumbIndex = thumb.Index;
			var card = thumb.Card;
			var specialInfo = this.TargetDeckList.GetCardSpecialInfo (card);

			// The first callback hands navigation to the modal navigator, if this screen is inside
			// one.
			PresentNavigatablePosessionCardDetail (card as MutableCardModel, specialInfo, true, this.mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
				EventDeckModalNavigationController navigator = this.NavigationController as EventDeckModalNavigationController;
				if (navigator != null) {
					navigator.DismissCallback (toContent);
				}
			}, (ImmutableCardModel saledCard) => {
				// A non-null card means it was sold; null means only that thumbnail and the totals
				// need refreshing.
				if (saledCard != null) {
					this.RemoveCard (saledCard);
					this.mTmpEditingDeck.RemoveCardByUqId (saledCard.UqId);

					// Selling the card being replaced ends the edit.
					if (this.mOriginalCard == saledCard) {
						this.NavigationController.PopViewController ();
						return;
					}
					if (this.mSelectedCard == saledCard) {
						// If the sold card was the new selection, the original goes back into the
						// copy.
						this.mSelectedCard = this.mOriginalCard;
						this.mTmpEditingDeck.AddCard (this.mSelectedCard);
					}
					if (this.mTmpEditingDeck.Usable ()) {
						UpdateStatus ();
						this.mCardBoxView_mc.ReloadVisibleThumbnails ();
					} else {
						// A copy that is no longer usable cannot be completed, so the screen pops.
						this.NavigationController.PopViewController ();
					}
				} else {
					this.mCardBoxView_mc.ReloadVisibleThumbnailAtIndex (thumbIndex);
					UpdateStatus ();
				}
			});
		}
	}
}
