/*
 * Runs the card evolution screen, which shows one candidate evolution of a base card per
 * horizontal page. On appear it locks the scene, loads SWF bundles and, only if the shared status
 * model has no evolution check yet, fetches one from the server before building the page.
 * Confirming sends the base card, the chosen evolution card id and the unique ids of all selected
 * material cards to the evolution API. On success it updates the deck validator and the user's
 * current cards, preloads both character assets, plays an animation view and then presents the
 * result detail before popping. The status model is shared with the screens this controller opens,
 * and it is marked dirty whenever items or results change.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Controllers {

    public class EvolutionViewController : PageViewController {
        private ShopItemBuyDelegate mPurchaseDelegate;
        private MutableCardModel mBaseCard;
        /// <summary>
        /// The evolution candidate for the current page. UpdateHorizontalPage reassigns it on every
        /// page change, and every need-item and evolve action reads it.
        /// </summary>
        private MutableEvolutionCardModel mActiveEvolutionCard;
        private DeckValidator mDeckValidator;
        /// <summary>
        /// Set only in OnEvolutionSuccess. The animation and result views read it afterwards.
        /// </summary>
        private ImmutableEvolutionResultModel mResult;
        /// <summary>
        /// Shared with the need-card box and notification controllers. Its EvolutionCheck must be
        /// non-null before any page is built.
        /// </summary>
        private EvolutionStatusModel mResultStatus;

        private EvolutionView mTopView_mc;
        private EvolutionAnimationView mAnimationView_mc;

        /// <summary>
        /// The starting page is evolutionCardIndex + 1 because horizontal pages are 1-based. For
        /// example, index 0 opens page 1.
        /// </summary>
        public EvolutionViewController(DisplayObjectContainer container, DeckValidator deckValidator, MutableCardModel baseCard, int evolutionCardIndex, EvolutionStatusModel resultStatus) : base(container, (evolutionCardIndex + 1), 1) {
            Content = Content.CARD_BOX_EVOLUTION;
            Title = "進化 合成";
            mDeckValidator = deckValidator;
            mBaseCard = baseCard;
            mResultStatus = resultStatus;
            mPurchaseDelegate = new ShopItemBuyDelegate(ShopType.REVERSE_COIN, this);
            // Purchases made through the delegate report back here, so owned item counts and the
            // need-item display stay current.
            mPurchaseDelegate.EvoItemBuySuccess = OnEvoItemBuySuccess;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);
            if (NavigationController != null) {
                NavigationBarRightItemReverseCoin item = new NavigationBarRightItemReverseCoin();
                NavigationController.NavigationBar.SetRightItem(item);
            }
            // Views are built only after the appear task finishes, not synchronously here.
            StartAppearTask();
        }

        public override void Disappear(bool animated) {
            // The right item was installed in Appear. RemoveViews tears down both the top view and
            // the animation view.
            NavigationController.NavigationBar.SetRightItem(null);
            RemoveViews();
            base.Disappear(animated);
        }

        public override void Destroy() {
            // Each remover checks for null, so running this after Disappear does no extra work.
            RemoveViews();
            if (mPurchaseDelegate != null) {
                mPurchaseDelegate.Destroy();
                mPurchaseDelegate = null;
            }
            base.Destroy();
        }

        protected override void AddChildren() {
            base.AddChildren();
            // Rebuilds the current page from the evolution check. It is also called after a
            // material card is sold, so the page reflects the updated check.
            UpdateHorizontalPage();
        }

        protected override int GetTotalHorizontalPages() {
            // The page count equals the number of evolution candidates in the check. This requires
            // the check to be loaded, which the appear task ensures before AddChildren runs.
            return mResultStatus.EvolutionCheck.EvolutionCards.Count;
        }

        protected override void UpdateHorizontalPage() {
            base.UpdateHorizontalPage();
            // Converts the 1-based page to a 0-based index. For example, page 2 selects the
            // candidate at index 1.
            mActiveEvolutionCard = mResultStatus.EvolutionCheck.GetEvolutionCardAt(CurrentHorizontalPage - 1);
            AddTopView();
        }

        protected override bool GetHorizontalSwipeEnabled() {
            // Swiping stays off while a modal layer is presented, so the active card cannot change
            // underneath it.
            return base.GetHorizontalSwipeEnabled() && !MainSceneHelper.PresentedModalLayer;
        }

        private void StartAppearTask() {
            // The lock is released by the final step of the task, or by the error callback in
            // RetrieveEvolutionCheck.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL, LinkageSWF.COMMON_SKILL_ICON, LinkageSWF.CHARACTER, LinkageSWF.CARD_DETAIL),
                RetrieveEvolutionCheck(),
                Routine.Func(() => {
                    // Runs only after the bundles are loaded and the evolution check is available,
                    // so AddChildren can read the candidates.
                    MainScene.Instance.Unlock();
                    AddChildren();
                })
            );
        }

        private void ConfirmEvolve() {
            AlertsFactory.CreateConfirmEvolution(CameraHelper.AlertLayer, mBaseCard, mActiveEvolutionCard, mBaseCard.Name_JP, mActiveEvolutionCard.Card.Name_JP, (IAlert alert, int index) => {
                // Only a positive choice proceeds. Cancelling leaves the page unchanged.
                if (alert.IsSelectPositive) {
                    EvolveCard();
                }
            });
        }

        private void EvolveCard() {
            // PvP stays disconnected until OnEvolutionError or Complete reconnects it.
            DisconnectPvP();

            // The lock is released either after the character preload in OnEvolutionSuccess or in
            // OnEvolutionError.
            MainScene.Instance.Lock(true);
            CardBoxEvolutionAPI api = new CardBoxEvolutionAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutableCardModel originalCard, ImmutableEvolutionResultModel result) => {
                OnEvolutionSuccess(result);
            }, (AppAPI sender, APIError apiError) => {
                OnEvolutionError(apiError);
            });

            // Flattens the selected cards of every need item in order. For example, need items
            // with 1 and 2 selected cards yield 3 ids: the first item's id, then the second item's
            // two ids.
            List<string> materialCardUqIds = new List<string>();
            mActiveEvolutionCard.NeedItems.ForEach((ImmutableEvolutionNeedItemModel item) => {
                item.SelectedCards.ForEach((ImmutableCardModel card) => {
                    materialCardUqIds.Add(card.UqId);
                });
            });
            api.Send(mBaseCard, mActiveEvolutionCard.Card.Id, materialCardUqIds);
        }

        /// <summary>
        /// Returns at once when a check is already stored. Otherwise it sends the request and
        /// yields each frame until the success callback stores the result.
        /// </summary>
        private IEnumerator RetrieveEvolutionCheck() {
            if (mResultStatus.EvolutionCheck != null) {
                yield break;
            }

            CardBoxEvolutionCheckAPI api = new CardBoxEvolutionCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutableCardModel originalCard, MutableEvolutionCheckModel check) => {
                mResultStatus.EvolutionCheck = check;
            }, (AppAPI sender, APIError apiError) => {
                // The failure path unlocks the scene itself and pops the controller once the alert
                // is dismissed.
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
                    Back();
                }, "關閉");
            });
            api.Send(mBaseCard);

            while (mResultStatus.EvolutionCheck == null) {
                yield return null;
            }
        }

        private void AddTopView() {
            // Clearing first keeps exactly one top view when the page changes.
            RemoveViews();

            mTopView_mc = new EvolutionView(mBaseCard, mActiveEvolutionCard, SelectBaseCard, SelectEvolutionCard, SelectNeedItem, SelectNotification, () => {
                ConfirmEvolve();
            });
            AddPageContent(mTopView_mc);
            // The page control is positioned from the new top view's layout.
            SetPageControlY(mTopView_mc.GetAssetY());
        }

        private void SelectBaseCard(ImmutableCardModel card, bool isLongTouch) {
            if (isLongTouch) {
                // A long touch opens the detail screen for the base card.
                PresentNavigatablePosessionCardDetail(card as MutableCardModel, null, true, mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
                }, (ImmutableCardModel saledCard) => {
                    // A sold base card is removed from the deck and the screen pops, because there
                    // is nothing left to evolve. Otherwise only the before-card display is
                    // reloaded.
                    if (saledCard != null) {
                        // カード売却
                        mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                        Back();
                    } else {
                        // カード情報の更新
                        mTopView_mc.ReloadBeforeCard();
                    }
                });
            } else {
                // A short tap on the base card returns to the previous screen.
                Back();
            }
        }

        private void SelectEvolutionCard(ImmutableCardModel card, bool isLongTouch) {
            // A mutable copy is shown so the detail screen does not work on the candidate model
            // itself.
            MutableCardModel model = card.CopyAsMutableCardModel();
            PresentOthersCardDetail(model);
        }

        private void SelectNeedItem(int needItemIndex, bool isLongTouch) {
            MutableEvolutionNeedItemModel needItem = mActiveEvolutionCard.GetNeedItemAt(needItemIndex);
            // Need items backed by an evolution item open the shop purchase flow. Need items
            // without one fall through to card selection.
            if (needItem.EvoItem != null) {
                mPurchaseDelegate.SelectShopItem(needItem.EvoItem);
            } else {
                // カード一覧表示
                SelectNeedCard(needItem, isLongTouch);
            }
        }

        private void SelectNotification(int needItemIndex, bool isLongTouch) {
            MutableEvolutionNeedItemModel needItem = mActiveEvolutionCard.GetNeedItemAt(needItemIndex);
            PresentNotificationDetail(needItem);
        }

        private void SelectNeedCard(MutableEvolutionNeedItemModel needItem, bool isLongTouch) {
            if (isLongTouch) {
                MutableCardModel model = needItem.GetDisplayCard().CopyAsMutableCardModel();
                // Only cards with a unique id get the owned-card detail with the deck validator.
                // Cards without one are shown as others' cards.
                DeckValidator deckValidator = String.IsNullOrEmpty(model.UqId) ? null : mDeckValidator;
                if(deckValidator != null) {
                    PresentNavigatablePosessionCardDetail(model, null, false, deckValidator, (Content toContent, ImmutableCardModel targetCard) => {
                    }, (ImmutableCardModel saledCard) => {
                        if (saledCard != null) {
                            // カード売却
                            mResultStatus.EvolutionCheck.RemoveSaledCard(saledCard);
                            mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                            AddChildren();
                        }
                    });
                } else {
                    PresentOthersCardDetail(model);
                }
            } else {
                // A short tap opens the material selection screen for this need item.
                PushNeedCardBoxViewController(needItem);
            }
        }

        private void PresentNotificationDetail(MutableEvolutionNeedItemModel needItem) {
            EventNotificationModalNavigationController controller = EventNotificationModalNavigationController.Create(needItem.Card.NotificationTargetCardId,
                (bool updateRequired) => {
                    if (!updateRequired) {
                        return;
                    }
                    // When an update is required, the status is marked dirty and the need items
                    // are redrawn.
                    mResultStatus.Dirty(EvolutionStatusDirtyType.OTHER);
                    mTopView_mc.UpdateNeedItems();
                });
            // The notification screen receives the same validator and check, so changes it makes
            // are shared with this screen.
            controller.TopViewController.SetDeckValidator(mDeckValidator);
            controller.TopViewController.SetEvolutionCheck(mResultStatus.EvolutionCheck);
        }

        private void PushNeedCardBoxViewController(MutableEvolutionNeedItemModel targetNeedItem) {
            // Gathers the cards already chosen by every need item other than the target, comparing
            // items by reference, and passes them to the pushed selection screen.
            List<ImmutableCardModel> selectedCrads = new List<ImmutableCardModel>();
            foreach (ImmutableEvolutionNeedItemModel needItem in mActiveEvolutionCard.NeedItems) {
                if (needItem != targetNeedItem) {
                    selectedCrads.AddRange(needItem.SelectedCards);
                }
            }

            EvolutionNeedCardBoxViewController controller = new EvolutionNeedCardBoxViewController(mContainer_mc, mDeckValidator, mBaseCard, targetNeedItem, selectedCrads, mActiveEvolutionCard.EvoType, mResultStatus);
            NavigationController.PushViewController(controller);
        }

        private void OnEvoItemBuySuccess(IShopItem shopItem, int buyCount, ShopBuyResultModel result) {
            EvoItemModel evoItem = shopItem as EvoItemModel;

            mResultStatus.Dirty(EvolutionStatusDirtyType.OTHER);
            // The new count is the item's existing count plus the purchased amount. For example,
            // holding 3 and buying 2 stores 5.
            mResultStatus.EvolutionCheck.ChangeEvoItemCount(evoItem.Id, evoItem.Count + buyCount);

            // Evolution possibility is recomputed only when the base card is at its maximum level.
            if(mBaseCard.Level == mBaseCard.MaxLevel) {
                mBaseCard.CanEvolutionType = mResultStatus.EvolutionCheck.GetAllEvolutionPossibilityCheck();
            }

            mTopView_mc.UpdateNeedItems();
        }

        private void OnEvolutionSuccess(ImmutableEvolutionResultModel result) {
            mResultStatus.Dirty(EvolutionStatusDirtyType.EVOLUTION_SUCCESS);
            mResult = result;

            // カードボックスの更新
            mDeckValidator.ReplaceCard(result.EvolutionCard);
            foreach (ImmutableEvolutionNeedItemModel needItem in mActiveEvolutionCard.NeedItems) {
                foreach (ImmutableCardModel card in needItem.SelectedCards) {
                    mDeckValidator.RemoveCardByUqId(card.UqId);
                }
            }
            // The user's current normal and reinforce cards change only when the result reports a
            // before/after pair for them.
            if (mResult.CurrentNormalCard != null) {
                UserManager.Instance.ChangeCurrentNormalCard(mResult.CurrentNormalCard.After);
            }
            if (mResult.CurrentReinforceCard != null) {
                UserManager.Instance.ChangeCurrentReinforceCard(mResult.CurrentReinforceCard.After);
            }

            // Preloads the base character and the evolved character so the animation can show
            // both.
            List<string> assetIds = new List<string>();
            assetIds.Add(mBaseCard.AssetId);
            assetIds.Add(mResult.EvolutionCard.AssetId);
            Routine2 routine = Routine2.Serial(
                AssetBundleUtils.PreloadCharas(assetIds, UnityUtils.IsTablet ? "Main" : "512", true),
                Routine2.Func(() => {
                    // The lock is released and the animation is shown only after the preload
                    // completes.
                    MainScene.Instance.Unlock();
                    AddAnimationView();
                }));
            UnityUtils.StartCoroutine(routine);
        }

        private void OnEvolutionError(APIError apiError) {
            MainScene.Instance.Unlock();
            ConnectPvP();
            // The alert has no callback, so the user stays on the page and can try again.
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
        }

        private void AddAnimationView() {
            // Switches to a full-screen animation by hiding the page view and disabling swiping.
            // The tab bar and navigation bar are hidden.
            HidePageView();
            RemoveViews();

            mSwipeEnabled = false;
            if (TabBarController != null) {
                TabBarController.TabBar.Hidden = true;
            }
            NavigationController.NavigationBar.Hidden = true;

            mAnimationView_mc = new EvolutionAnimationView(mResult, mActiveEvolutionCard, () => {
                // When the animation ends, the result view is shown.
                AddResultView();
            });
            mView_mc.addChild(mAnimationView_mc);
        }

        private void AddResultView() {
            if (TabBarController != null) {
                TabBarController.TabBar.Hidden = false;
            }
            // Appends a suffix to the screen title for the result display.
            NavigationController.NavigationBar.Title = Title + "結果";
            RemoveViews();
            // Both branches end in Complete. A sold evolved card is removed from the deck first.
            PresentNavigatablePosessionCardDetail(mResult.EvolutionCard, null, true, mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
            }, (ImmutableCardModel saledCard) => {
                if (saledCard != null) {
                    // カード売却
                    mDeckValidator.RemoveCardByUqId(saledCard.UqId);
                    Complete();
                } else {
                    Complete();
                }
            });
        }

        private void Complete() {
            // Restores the PvP connection dropped in EvolveCard, then pops.
            ConnectPvP();
            Back();
        }

        private void RemoveTopView() {
            // The view is destroyed before detaching, and the field is nulled so repeated calls
            // are no-ops.
            if (mTopView_mc != null) {
                mTopView_mc.Destroy();
                RemovePageContent(mTopView_mc);
                mTopView_mc = null;
            }
        }

        private void RemoveAnimationView() {
            if (mAnimationView_mc != null) {
                mAnimationView_mc.Destroy();
                mView_mc.removeChild(mAnimationView_mc);
                mAnimationView_mc = null;
            }
        }

        private void RemoveViews() {
            RemoveTopView();
            RemoveAnimationView();
        }

        private void Back() {
            NavigationController.PopViewController();
        }
    }
}
