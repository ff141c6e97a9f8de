/*
 * Edits every card of one deck on a working copy before saving it. Tapping a thumbnail adds or
 * removes the card after the active assist's selectability check. Each change refreshes the
 * visible thumbnails and the status view (HP, cost, attack and assist cost totals). The status
 * view's buttons auto-fill, complete or clear the deck. Completing requires the cost to fit,
 * exactly 16 cards and the assist's deck rules, then sends the copy to the server. The validator
 * takes the copy only on success.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class DeckEditCardsViewController : DeckAssistableViewController {
		private DeckEditCardsStatusView mStatus_mc = null;
		
		// *****
		// Constructer
		// *****
		public DeckEditCardsViewController(DisplayObjectContainer container, DeckValidator deckValidator, int targetDeckNo, float contentBottomMargin) : base(container, deckValidator, contentBottomMargin) {
		    Content = Content.DECK_EDIT;
			Title = "整體變更";
			
			// Works on a copy of the deck picked by its one-based number, so nothing changes until
			// it is saved.
			mTmpEditingDeck = TargetDeckList[targetDeckNo-1].MutableCopy();
			if(mTmpEditingDeck.IsEmpty()) {
				mTmpEditingDeck.ClearAll();
			}
			
			mDeckValidator = deckValidator;
		}

		// *****
		// Appear & Disappear
		// *****
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);
			// Runs after base.Appear so the base class's setup comes before the views here are
			// built.
			StartAppearTask();
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);
			RemoveStatusView();
		}
		
        protected override float GetCardBoxBottomMargin() {
            // Stops the card box above the status view; this needs the status view to be added
            // first, as StartAppearTask does.
            return LayoutUtils.STAGE_H - mStatus_mc.y;
        }
        
		protected override void OnSelectCard(CardThumbnail thumb) {
            // A long touch always opens the detail, whether or not the card is checked.
            if(thumb.IsLongTouch) {
                PresentDetail(thumb);
                return;
            }
            if(thumb.Checked) {
                Uncheck(thumb.Card);
                CheckTutorial();
            } else {
                ConfirmThenCheck(thumb);
            }
        }

		protected  override void DelegateAppearCard(int index, CardThumbnail thumb) {
            UpdateThumbnail(thumb);
		}

        protected override void UpdateDeckAssist(IDeckAssist newAssist) {
            base.UpdateDeckAssist(newAssist);
            UpdateVisibleThumbnails();
            UpdateDeckStatus();
        }

        protected override void UpdateThumbnail(CardThumbnail thumb) {
            base.UpdateThumbnail(thumb);
            thumb.IsLeaderCard = mTmpEditingDeck.LeaderCardUqId == thumb.Card.UqId;
            // Passes null as the replaced card, so the reason describes adding this card to the
            // deck as it stands.
            thumb.DisableReason = ValidateSelectable(null, thumb.Card);
            thumb.Checked = mTmpEditingDeck.Contains(thumb.Card.UqId);
            
            if(!TargetDeckList.IsNormal) {
                thumb.UpdateSpecialInfo(TargetDeckList.GetCardSpecialInfo(thumb.Card));
            }
		}
		
		private void StartAppearTask() {
			// The views come first because the status view is filled next and the assist button
			// needs the card box view.
			AddViews();
			// Loads the cards already in the deck into the status view.
			foreach(ImmutableCardModel card in mTmpEditingDeck) {
				mStatus_mc.AddCard(card);
			}
			UpdateDeckStatus();
			CheckTutorial();
			AddDeckAssistButtonIfRequired();
		}

		private void AddViews() {
			AddStatusView();
			AddTabView();
			AddCardBoxView();
		}

		private void AddStatusView() {
			mStatus_mc = new DeckEditCardsStatusView(delegate() { 
                AutoCompleteDeck();
            }, delegate() { 
                CompleteDeck();
            }, delegate() {
                ClearDeck();
            });
			AddToBottomCenter(mStatus_mc, 10);
		}

		private void RemoveStatusView() {
			if(mStatus_mc == null) {
				return;
			}
			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

        private void PresentDetail(CardThumbnail thumb) {
            // Keeps the index so only this thumbnail reloads when the card was not sold.
            int index = thumb.Index;
            ImmutableCardModel card = thumb.Card;
            
            CardSpecialInfo info = TargetDeckList.GetCardSpecialInfo(card);
            
            PresentNavigatablePosessionCardDetail(card as MutableCardModel, info, true, mDeckValidator, delegate(Content toContent, ImmutableCardModel targetCard) {
                EventDeckModalNavigationController navigationController = (NavigationController as EventDeckModalNavigationController);
                if (navigationController != null)
                {
                    navigationController.DismissCallback(toContent);
                }
            }, delegate(ImmutableCardModel saledCard) {
                if(saledCard != null) {
                    // A sold card leaves both the card box and the working deck, and all visible
                    // thumbnails reload.
                    RemoveCard(saledCard);
                    Uncheck(saledCard);
                    mCardBoxView_mc.ReloadVisibleThumbnails();
                } else {
                    mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                }
            });
        }
        
        private void AutoCompleteDeck() {
            // Auto-fill is refused up front when the deck already costs more than the assist
            // allows.
            if(!ValidateCost()) {
                ShowCostOverAlert();
                return;
            }
			//入力アシストあり
			AutoDeckHelperInfo info = AutoDeckHelper.Rest(mActiveDeckAssist, mTmpEditingDeck, mDeckValidator.CardBox);
            if(!info.isSuccess) {
                AlertsFactory.CreateAutoDeckFailure(CameraHelper.AlertLayer, info.errorCode);
            } else {
                // Adds suggested cards in order and stops at the first one the assist rejects, so
                // later suggestions are not tried. Each Check call updates the status view.
                foreach(ImmutableCardModel card in info.deck) {
                    CardDisableReason reason = ValidateSelectable(null, card);
                    if(reason != CardDisableReason.NONE) {
                        break;
                    }
                    Check(card);
                }
                //不十分なデッキだった場合のアラート
                if (!mTmpEditingDeck.Usable())
                {
                    AlertsFactory.CreateAutoDeckFailure(CameraHelper.AlertLayer, AlertDefinition.Message.AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR);
                }
            }
        }

        private void CompleteDeck() {
            if(!ValidateCost()) {
                ShowCostOverAlert();
                return;
            }

            // Checks run in order: cost, then exactly 16 cards, then the assist's deck rules. Only
            // the first failure is shown.
            if(mTmpEditingDeck.Count != 16) {
                AlertsFactory.CreateCantEditDeckReasonShortCard(CameraHelper.AlertLayer, 16);
                return;
            }
            
            if(!ValidateDeckAssist()) {
                ShowInvalidAssistDeckAlert();
                return;
            }
            
            RegisterEditDeck();
        }

        private void ClearDeck() {
            mTmpEditingDeck.ClearAll();
            mCardBoxView_mc.ReloadVisibleThumbnails();
            mStatus_mc.ClearAll();
            UpdateDeckStatus();
            
            CheckTutorial();
        }

        private void RegisterEditDeck() {
            MainScene.Instance.Lock(true);
            SetDeckAPI request = new SetDeckAPI(UserManager.Instance.Session);
            request.RegisterCallback(delegate(AppAPI sender, CardDeckModel deck) {
                MainScene.Instance.Unlock();
                // The working copy is handed to the validator only after the server accepts it.
                mDeckValidator.ChangeCardDeck(mTmpEditingDeck);
                NavigationController.PopViewController();
            }, delegate(AppAPI sender, APIError apiError) {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                    // Only a cancelable error status pops the screen; other errors leave the edit
                    // open.
                    if(APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
                        NavigationController.PopViewController();
                    }
                }, "關閉");
            });
            request.Send(mTmpEditingDeck);
        }

        private void UpdateDeckStatus() {
            mStatus_mc.Update(mTmpEditingDeck.GetHPTotal(), mTmpEditingDeck.GetCostTotal(), mTmpEditingDeck.GetAttackTotal(), mActiveDeckAssist.AssistCost);
            mStatus_mc.EnableCompleteButton(ValidateCompleteButton());
            // Shows the full-deck message only while the deck holds its maximum; null clears it.
            mCardBoxView_mc.UpdateMessage(mTmpEditingDeck.IsMaxSelected() ? "ErrorsMaxSelected_16" : null);
        }
        
        private void CheckTutorial() {
            if(TargetDeckList.Type != DeckType.NORMAL) {
                return;
            }
            // The auto-build tutorial appears only for NORMAL deck lists whose deck is not usable
            // and only while the tutorial still requires auto-build. It is anchored on the auto
            // button's bounds in stage space.
            if(!mTmpEditingDeck.Usable() && TutorialHelper.RequiredAutoDeck) {
                Rect frame = UniSWFUtils.GetBounds(mStatus_mc.AutoButton, mStatus_mc.stage);
                TutorialDeckAutoController.Create(CameraHelper.ModalLayer, frame);
            }
        }
        
        private void ConfirmThenCheck(CardThumbnail thumb) {
            // Disabled cards are not added; the alert for the stored reason is shown instead.
            if(thumb.DisableReason != CardDisableReason.NONE) {
                ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
                return;
            }
            Check(thumb.Card);
        }
        
        private void Check(ImmutableCardModel card) {
            mTmpEditingDeck.AddCard(card);
            // The first card added to a deck without a leader becomes the leader.
            if(mTmpEditingDeck.LeaderCardUqId == null) {
                mTmpEditingDeck.ChangeLeaderCard(card.UqId);
            }
			mStatus_mc.AddCard(card);
			UpdateVisibleThumbnails();
			UpdateDeckStatus();
        }
        
        private void Uncheck(ImmutableCardModel card) {
            mTmpEditingDeck.RemoveCardByUqId(card.UqId);
            // Removing the leader promotes the card now at index 0. For example, with cards
            // A(leader), B and C, removing A makes B the leader. An empty deck gets a null leader.
            if(mTmpEditingDeck.LeaderCardUqId == card.UqId) {
                if(mTmpEditingDeck.Count > 0) {
                    mTmpEditingDeck.ChangeLeaderCard(mTmpEditingDeck[0].UqId);
                } else {
                    mTmpEditingDeck.ChangeLeaderCard(null);
                }
            }
			mStatus_mc.RemoveCard(card);
			UpdateVisibleThumbnails();
			UpdateDeckStatus();
        }
    }
}
