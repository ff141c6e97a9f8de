/*
 * Lets the user choose the helper card for one tribe from the normal deck's card box. The original
 * and selected cards both start as the user's current helper for that tribe. Tapping a thumbnail
 * changes the selection, and the status view shows it against the original. Its button either pops
 * when nothing changed or sends the new helper to the server and updates the user on success.
 * Selling a card from the long-touch detail adjusts both references, and the screen pops when no
 * card of the tribe remains.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public class HelperCardEditViewController : AbstractCardBoxViewController {
        private Tribe mTargetTribe;
        /// <summary>
        /// The helper in place when the screen opened. It is cleared if that card is sold.
        /// </summary>
        private ImmutableCardModel mOriginalCard;
        /// <summary>
        /// The current choice, compared with the original by UqId. It can be null when the tribe
        /// has no helper.
        /// </summary>
        private ImmutableCardModel mSelectedCard;

        private SwitchCardStatusView mStatus_mc;

        public HelperCardEditViewController(DisplayObjectContainer container, DeckValidator deckValidator, Tribe targetTribe) : base(container, DeckType.NORMAL, deckValidator) {
            mTargetTribe = targetTribe;
            Content = Content.CARD_BOX_HELPER_EDIT;
            Title = "協力者棋子指定[" + CommonDefinition.GetName(mTargetTribe) + "]";
            // Both references start at the same model, so an untouched screen counts as unchanged.
            mOriginalCard = mSelectedCard = UserManager.Instance.User.Helper[mTargetTribe];
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;
            StartAppearTask();
        }

        protected override ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState) {
            switch (newCardBoxState) {
                case CardBoxStateType.NORMAL:
                    // Only the NORMAL and REINFORCE states exist for this screen. Every other type
                    // yields null.
                    return new HelperEditCardBoxNormalState(mTargetTribe);
                case CardBoxStateType.REINFORCE:
                    return new HelperEditCardBoxReinforceState(mTargetTribe);
                default:
                    return null;
            }
        }

        protected override CardFilterInfoList CreateCurrentFilterInfoList() {
            switch (CurrentCardBoxStateType) {
                case CardBoxStateType.NORMAL:
                case CardBoxStateType.REINFORCE:
                    return CardFilterFactory.CreateHelperEdit(mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, mTargetTribe, CurrentCardBoxStateType);
                default:
                    return null;
            }
        }

        protected override CardSortInfo CreateCurrentCardSortInfo() {
            return CardSortInfoFactory.GetHelperCardBox(CurrentCardBoxStateType);
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumb) {
            UpdateThumbnail(thumb);
            // Only the thumbnail whose UqId matches the selected card is checked.
            thumb.Checked = mSelectedCard != null && thumb.Card.UqId == mSelectedCard.UqId;
        }

        protected override float GetCardBoxBottomMargin() {
            // The margin is stage height minus the status view's y, minus 93 scaled. For example,
            // a stage height of 1136, a status y of 1000 and a scale of 1 give 43. It reads
            // mStatus_mc, so the status view must exist first.
            return LayoutUtils.STAGE_H - mStatus_mc.y - 93 * GetResizedScale();
        }

        protected override void OnSelectCard(CardThumbnail thumb) {
            int index = thumb.Index;
            MutableCardModel card = thumb.Card as MutableCardModel;
            if (thumb.IsLongTouch) {
                PresentNavigatablePosessionCardDetail(card, null, true, mDeckValidator, null, (ImmutableCardModel saledCard) => {
                    if (saledCard != null) {
                        // カード売却
                        RemoveCard(saledCard);
                        // Pops when the sale leaves no card of the target tribe.
                        if (!mDeckValidator.CardBox.ExistTargetTribe(mTargetTribe)) {
                            // 対象カードがなくなったので1つ前のページに戻る
                            NavigationController.PopViewController();
                        } else {
                            // If the sold card was the original, the original is cleared. If it
                            // was also the selection, the selection falls back to the original,
                            // which may now be null.
                            if (mOriginalCard != null && saledCard.UqId == mOriginalCard.UqId) {
                                mOriginalCard = null;
                            }
                            if (mSelectedCard != null && saledCard.UqId == mSelectedCard.UqId) {
                                mSelectedCard = mOriginalCard;
                            }
                            UpdateStatus();
                        }
                    } else {
                        // カード情報の更新
                        mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                        UpdateStatus();
                    }
                });
            } else {
                // Tapping the already-selected card does nothing.
                if (mSelectedCard != null && card.UqId == mSelectedCard.UqId) {
                    return;
                }
                mSelectedCard = thumb.Card;
                UpdateStatus();
            }
        }

        protected void AddStatusView() {
            mStatus_mc = new SwitchCardStatusView(() => {
                // A null selection, or one with the same UqId as the original, just pops without
                // calling the API.
                if (mSelectedCard == null || (mOriginalCard != null && mSelectedCard.UqId == mOriginalCard.UqId)) {
                    // 戻るカードが無いか、元のカードと同じ場合、前の画面に戻るだけ
                    NavigationController.PopViewController();
                    return;
                }
                RegisterHelper();
            });
            AddToBottomCenter(mStatus_mc, 10);

            mStatus_mc.SetOriginalCard(mOriginalCard);
            mStatus_mc.HideDeckStatus(true);
        }

        private void StartAppearTask() {
            MainScene.Instance.Lock(true);
            // Any earlier appear task is stopped before the new one runs.
            StopAppearTask();
            RunAppearTask(
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    AddViews();
                    UpdateStatus();
                })
            );
        }

        private void AddViews() {
            // The status view is added before the card box view, whose bottom margin reads its
            // position.
            AddStatusView();
            AddTabView();
            AddCardBoxView();
        }

        private void UpdateStatus() {
            // Reloads the visible thumbnails so the checkmark follows the current selection.
            mCardBoxView_mc.ReloadVisibleThumbnails();
            mStatus_mc.SetOriginalCard(mOriginalCard);
            mStatus_mc.Update(mSelectedCard, 0, 0, 0, 0);
        }

        private void RegisterHelper() {
            MainScene.Instance.Lock(true);
            CardBoxSetHelperAPI api = new CardBoxSetHelperAPI(UserManager.Instance.Session);
            // On success the user's helper is updated locally and the screen pops. On failure the
            // scene is unlocked and an alert is shown, keeping the screen open.
            api.RegisterCallback((AppAPI sender) => {
                UserManager.Instance.ChangeHelper(mSelectedCard);
                NavigationController.PopViewController();
            }, (AppAPI sender, APIError apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(mContainer_mc, apiError, null, "關閉");
            });
            api.Send(mTargetTribe, mSelectedCard.UqId);
        }
    }
}
