/*
 * Lets the player pick a new leader for one deck in a deck list. Appear starts shared thumbnail
 * animation, sets the deck-type navigation item and builds a DeckViewLeader; Disappear and Destroy
 * undo this. A tap copies the deck, moves the leader to the tapped card and sends the copy to the
 * server. The validator's deck is changed and the screen popped only after the server succeeds. A
 * long touch opens the card detail instead, where selling the card removes it from the validator.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class DeckChangeLeaderViewController : AppViewController {
		// *****
		// Fields
		// *****
		private DeckValidator                    mDeckValidator;
		/// <summary>
		/// Zero-based index into the deck list; the constructor converts the one-based deck number.
		/// </summary>
		private int                              mTargetDeckIndex;
		public DeckViewLeader          mDeckView_mc;
		
		// *****
		// Constructor
		// *****
		public DeckChangeLeaderViewController(DisplayObjectContainer container, DeckValidator deckValidator, int deckNo, float deckViewWidth, Vector2 deckViewPosition, float assetY) : base(container) {
		    Content = Content.DECK_CHANGE_LEADER;
			Title = "隊長變更";
			
			mDeckValidator = deckValidator;
			// Deck number 1 maps to index 0.
			mTargetDeckIndex = deckNo-1;
		}
		
		public CardDeckListModel TargetDeckList {
			get { return mDeckValidator.TargetDeckList;	}
		}
		
		public CardDeckModel TargetDeck {
			get { return TargetDeckList[mTargetDeckIndex]; }
		}
		
		// *****
		// Appear & Disappear
		// *****
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			// Animation sync starts before the view is built and stops when it is removed, in both
			// Disappear and Destroy.
			CardThumbnailAnimationSync.Start();
			base.Appear(animated, destinationContent, navigationOptions);
			SetNavigationBarRightItemDeckType();
			AddChangeLeaderView();
		}
		
		public override void Disappear(bool animated) {
			RemoveChangeLeaderView();
			CardThumbnailAnimationSync.Stop();
            NavigationController.NavigationBar.SetRightItem(null);
			base.Disappear(animated);
		}

		// *****
		// Destroy
		// *****
		public override void Destroy() {
			RemoveChangeLeaderView();
			CardThumbnailAnimationSync.Stop();
			base.Destroy();
		}
		
		// *****
		// Navigation bar
		// *****
		public override NavigationBarStyle PreferredNavigationBarStyle() {
            return NavigationController.NavigationBar.Style;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() {
            return NavigationController.NavigationBar.TitleIcon;
		}

		public override string PreferredNavigationBarSubTitle() {
			return null;
		}

        private void SetNavigationBarRightItemDeckType() {
            // Needs both a navigation controller and a validator, since the item and its callback
            // read the deck list through the validator.
            if(NavigationController != null && mDeckValidator != null) {
                NavigationBarRightItemDeckType type = new NavigationBarRightItemDeckType(TargetDeckList.Type);
                type.SetInfoSelectCallback(delegate() {
                    AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
                });
                NavigationController.NavigationBar.SetRightItem(type);
            }
        }

        private void RegisterEditDeck(CardDeckModel editDeck) {
            SetDeckAPI request = new SetDeckAPI(UserManager.Instance.Session);
            request.RegisterCallback(delegate(AppAPI sender, CardDeckModel deck) {
                MainScene.Instance.Unlock();
                // The local deck is replaced only after the server accepts it, so a failed request
                // leaves the validator unchanged.
                mDeckValidator.ChangeCardDeck( editDeck );
                NavigationController.PopViewController();
            }, delegate(AppAPI sender, APIError apiError) {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                    // After an error the screen stays open unless the status counts as cancelable,
                    // in which case it pops back.
                    if(APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
                        NavigationController.PopViewController();
                    }
                }, "關閉");
            });
            
            // The scene is locked while the request is in flight; both callbacks unlock it before
            // doing anything else.
            MainScene.Instance.Lock(true);
            request.Send(editDeck);
        }
        
        private void AddChangeLeaderView() {
            // Clears any earlier view first, so repeated Appear calls do not stack views.
            RemoveChangeLeaderView();
            
            mDeckView_mc = new DeckViewLeader(delegate(DeckView sender, ImmutableCardModel selectedCard, bool isLongTouch) {
                // Finds the card's position in the current deck by its unique id; the same index
                // is used on the copy below.
                int index = TargetDeck.SearchIndexByUqId(selectedCard.UqId);
                if (isLongTouch)
                {
                    //長押し処理
                    ImmutableCardModel card = TargetDeck[index];
                    CardSpecialInfo info = TargetDeckList.GetCardSpecialInfo(card);
                    PresentNavigatablePosessionCardDetail(card as MutableCardModel, info, true, mDeckValidator, delegate(Content toContent, ImmutableCardModel targetCard) {
                        EventDeckModalNavigationController navigationController = (NavigationController as EventDeckModalNavigationController);
                        if (navigationController != null)
                        {
                            navigationController.DismissCallback(toContent);
                        }
                    }, delegate(ImmutableCardModel saledCard) {
                        // A sold card leaves the deck, so it is removed from the validator and the
                        // screen pops. Otherwise the view is refreshed with the deck as it now
                        // stands.
                        if(saledCard != null) {
                            mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                            NavigationController.PopViewController();
                        } else {
                            mDeckView_mc.Update(TargetDeck);
                        }
                    });
                }
                else {
                // Edits a mutable copy so the target deck stays unchanged until the server
                // confirms the new leader.
                CardDeckModel editDeck = TargetDeck.MutableCopy();
                string uqId = editDeck[index].UqId;
                editDeck.ChangeLeaderCard(uqId);
                
                RegisterEditDeck(editDeck);
                }
            }, delegate(DeckView sender) {
            });
            mView_mc.addChild(mDeckView_mc);
            
            mDeckView_mc.ContainInRect(DeckHelper.GetStandardDisplayRect(), 0);
            mDeckView_mc.Update(TargetDeckList[mTargetDeckIndex]);
        }
        
        private void RemoveChangeLeaderView() {
            if(mDeckView_mc != null) {
                mDeckView_mc.Destroy();
                mView_mc.removeChild(mDeckView_mc);
                mDeckView_mc = null;
            }
        }
	}
}
