/*
 * Adds a deck-assist rule set to the card box so it can constrain a deck being edited. The active
 * assist, held in mActiveDeckAssist, starts as a default built from the user's max cost and the
 * deck list info. It is swapped for a custom assist when the assist menu finishes with a cost or
 * deck master chosen. Subclasses fill mTmpEditingDeck and call the Validate and Show helpers,
 * which all read the active assist. The card box view must exist before
 * AddDeckAssistButtonIfRequired or UpdateDeckAssist runs, since both touch it.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class DeckAssistableViewController : AbstractCardBoxViewController {
		// *****
		// Fields
		// *****
		protected CardDeckModel            mTmpEditingDeck;
		protected float                    mContentBottomMargin;
		protected DeckAssistTopMenuViewController mDeckAssistMenuViewController;
		
		protected IDeckAssist mActiveDeckAssist;
		/// <summary>
		/// Last cost picked in the assist menu; 0 or less means none was picked. It is fed back
		/// into the menu so reopening shows the earlier choice.
		/// </summary>
		private int mSelectedAssistDeckCost;
		private ReversiD.Common.Essentials.DeckMaster mSelectedAssistDeckMaster;
		
		
		// *****
		// Constructer
		// *****
		public DeckAssistableViewController(DisplayObjectContainer container, DeckValidator deckValidator, float contentBottomMargin) : base(container, deckValidator.TargetDeckType, deckValidator) {
			// Default
			SetDefaultAssist();
			
			mContentBottomMargin = contentBottomMargin;
            // Restores the card box UI state saved under the DECK_EDIT key; Disappear writes it
            // back under the same key.
            mCardBoxStates = CardBoxStateCache.Get(CardBoxCacheKey.DECK_EDIT);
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
		
		// *****
		// Destroy
		// *****
		public override void Destroy() {
			base.Destroy();
			// Closes any open assist menu so it does not outlive this controller.
			DestroyDeckAssistMenuViewController();
		}
		
		// *****
		// Appear & Disappear
		// *****
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);
			SetNavigationBarRightItemDeckType();
		}

		public override void Disappear(bool animated) {
            NavigationController.NavigationBar.SetRightItem(null);
            // Saves the card box state before base teardown so the next deck-edit screen can
            // restore it.
            CardBoxStateCache.Set(CardBoxCacheKey.DECK_EDIT, mCardBoxStates);
			base.Disappear(animated);
		}

        protected override float GetContentBottomMargin() {
            return mContentBottomMargin;
        }
        
        protected override CardSortInfo CreateCurrentCardSortInfo() {
            return CardSortInfoFactory.GetDeckCardBox(CurrentCardBoxStateType);
        }

        /// <summary>
        /// A null assist falls back to the default rather than leaving the field null, because
        /// every validator below dereferences mActiveDeckAssist.
        /// </summary>
        protected virtual void UpdateDeckAssist(IDeckAssist newAssist) {
            if(newAssist == null) {
                SetDefaultAssist();
            } else {
                mActiveDeckAssist = newAssist;
            }

            UpdateAssistButton();
        }
        
        protected void AddDeckAssistButtonIfRequired() {
            // The assist button is added only for NORMAL decks and only once the card box view
            // exists.
            if(mCardBoxView_mc == null || TargetDeckType != DeckType.NORMAL) {
                return;
            }
            mCardBoxView_mc.AddHeaderAssistButton(delegate() {
                PresentDeckAssistMenuViewController();
            });
            UpdateAssistButton();
        }
		/// <summary>
		/// Ignores card taps; subclasses override this to handle selection.
		/// </summary>
		protected  override void OnSelectCard(CardThumbnail thumb) {
            
		}
		
        /// <summary>
        /// Asks the active assist whether swapping beforeCard for afterCard is allowed; callers
        /// pass null as beforeCard for a plain add.
        /// </summary>
        protected CardDisableReason ValidateSelectable(ImmutableCardModel beforeCard, ImmutableCardModel afterCard) {
            return mActiveDeckAssist.SelectableCard(mTmpEditingDeck, beforeCard, afterCard);
        }
        
        protected bool ValidateCost() {
            // The deck is within budget when its cost total does not exceed the assist cost, e.g.
            // assist cost 100 with a total of 100 passes and a total of 101 fails.
            return mActiveDeckAssist.AssistCost >= mTmpEditingDeck.GetCostTotal();
        }
        
        protected bool ValidateDeckAssist() {
            return mActiveDeckAssist.ValidateDeck(mTmpEditingDeck);
        }
        
        /// <summary>
        /// Cost must always fit. The assist's deck rules are checked only once the deck is full, so
        /// a partly built deck within budget still enables the button.
        /// </summary>
        protected bool ValidateCompleteButton() {
            bool validCost = ValidateCost();
            if(!validCost) {
                return false;
            }
            
            if(mTmpEditingDeck.IsMaxSelected()) {
                return ValidateDeckAssist();
            }
            return true;
        }

        protected void ShowCostOverAlert() {
            AlertsFactory.CreateIncompleteDeckReasonCostOver(CameraHelper.AlertLayer);
        }

        protected void ShowInvalidAssistDeckAlert() {
            // Uses the assist's own description as the message when it has one, otherwise a fixed
            // fallback text.
            string message = string.IsNullOrEmpty(mActiveDeckAssist.Description) ? "違反編組協助設定的規則。" : mActiveDeckAssist.Description;
            AlertsFactory.CreateInvalidDeckAssist(CameraHelper.AlertLayer, message);
        }

        protected void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card) {
            DisplayObjectContainer container = CameraHelper.AlertLayer;
            switch(reason) {
                case CardDisableReason.MAX_SELECTED: {
                    // 16 is passed as the deck's card limit, matching the full-deck count the
                    // subclass requires.
                    AlertsFactory.CreateCantEditDeckReasonFull(container, 16);
                }
                    break;
                case CardDisableReason.BUSY: {
                    AlertsFactory.CreateCantEditDeckReasonBusy(container);
                }
                    break;
                case CardDisableReason.SAME_CARD_LIMIT: {
                    AlertsFactory.CreateCantEditDeckReasonSameCardLimit(container, card.DeckLimitCount);
                }
                    break;
                case CardDisableReason.MAX_COST: {
                    AlertsFactory.CreateCantEditDeckReasonMaxCostMax(container);
                }
                    break;
                case CardDisableReason.DECK_MASTER: {
                    // The alert names the deck master the active assist requires.
                    AlertsFactory.CreateCantEditDeckReasonDeckMaster(container, mActiveDeckAssist.AssistDecKMaster);
                }
                    break;
                default:
                    break;
            }
        }

        private void SetDefaultAssist() {
            mActiveDeckAssist = DeckAssistFactory.CreateDefaultAssist(UserManager.Instance.User.MaxCost, TargetDeckList.Info);
        }

        private void UpdateAssistButton() {
            // Highlights the button only while a custom assist is active, so the default assist
            // shows it unhighlighted.
            mCardBoxView_mc.HighlightAssistButton(mActiveDeckAssist is CustomDeckAssistModel);
        }

        private void SetNavigationBarRightItemDeckType() {
            if(NavigationController != null && TargetDeckList != null) {
                NavigationBarRightItemDeckType type = new NavigationBarRightItemDeckType(TargetDeckType);
                type.SetInfoSelectCallback(delegate() {
                    AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
                });
                NavigationController.NavigationBar.SetRightItem(type);
            }
        }
           
        private void PresentDeckAssistMenuViewController() {
            // Tears down any existing menu first, so only one menu exists at a time.
            DestroyDeckAssistMenuViewController();
                mDeckAssistMenuViewController = new DeckAssistTopMenuViewController(CameraHelper.ModalLayer, mSelectedAssistDeckCost, mSelectedAssistDeckMaster, mDeckValidator);
                mDeckAssistMenuViewController.CompleteCallback = delegate() {
                        // Resetting to the default first means that choosing neither a cost nor a
                        // master clears any earlier custom assist.
                        SetDefaultAssist();
                        mSelectedAssistDeckCost = mDeckAssistMenuViewController.ActiveCost;
                        mSelectedAssistDeckMaster = mDeckAssistMenuViewController.ActiveDeckMaster;
                        // A custom assist is built when a cost is set or a deck master is chosen.
                        // For example, with cost 0 and a master chosen, the cost comes from the
                        // freshly set default assist.
                        if(mSelectedAssistDeckCost > 0 || mSelectedAssistDeckMaster != ReversiD.Common.Essentials.DeckMaster.UNKNOWN) {
                            // コストが0の時は、デフォルトのコストを利用する
                            int cost = mSelectedAssistDeckCost <= 0 ? mActiveDeckAssist.AssistCost : mSelectedAssistDeckCost;
                            mActiveDeckAssist = new CustomDeckAssistModel(cost, mSelectedAssistDeckMaster);
                        }
                            // The menu's values are read before it is destroyed in the next step,
                            // so this order must hold.
                            UpdateDeckAssist(mActiveDeckAssist);
                            DestroyDeckAssistMenuViewController();

                };
            mDeckAssistMenuViewController.Appear(true);
        }
        
        private void DestroyDeckAssistMenuViewController() {
            if(mDeckAssistMenuViewController != null) {
                mDeckAssistMenuViewController.Disappear(false);
                mDeckAssistMenuViewController.Destroy();
                mDeckAssistMenuViewController = null;
            }
        }
	}
}
