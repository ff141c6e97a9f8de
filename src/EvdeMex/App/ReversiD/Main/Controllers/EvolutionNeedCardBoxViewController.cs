/*
 * A card-box screen for choosing the material cards that fill one evolution need item of a target
 * card. The constructor copies the need item's current picks into a working list, and checking or
 * unchecking a thumbnail changes only that list. The need item is rewritten from the list only
 * when the status view's first callback runs, and the screen then pops. Each thumbnail's
 * DisableReason comes from ValidateSelectable, which is re-run whenever thumbnails refresh.
 * Tapping an unchecked card goes through ConfirmThenCheck, which shows an alert for a disable
 * reason or asks for confirmation when a caution message exists.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;


namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class EvolutionNeedCardBoxViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// The card being evolved; it is rejected as its own material, and selling it leaves this
		/// screen.
		/// </summary>
		private ImmutableCardModel mTargetCard; 

		private MutableEvolutionNeedItemModel mTargetNeedItem;

		/// <summary>
		/// Cards already used as materials elsewhere; they join the deck-creatability check so
		/// picks here cannot break a normal deck together with them.
		/// </summary>
		private List<ImmutableCardModel> mUsingOtherMaterialList;

		/// <summary>
		/// Working selection; the need item is untouched until the status view's confirm callback
		/// copies this list into it.
		/// </summary>
		private List<ImmutableCardModel> mSelectedMaterialList;

        /// <summary>
        /// Created on Appear and nulled on Disappear, so UpdateStatusView and
        /// GetCardBoxBottomMargin need it to exist when they run.
        /// </summary>
        private EvolutionNeedItemStatusView mStatus_mc;

		private EvolutionType mEvolutionType;

		private EvolutionStatusModel mResultStatus;

		public EvolutionNeedCardBoxViewController(DisplayObjectContainer container, DeckValidator deckValidator, ImmutableCardModel targetCard, MutableEvolutionNeedItemModel needItem, List<ImmutableCardModel> usingOtherMaterialList, EvolutionType evolutionType, EvolutionStatusModel resultStatus) : base(container, DeckType.NORMAL, deckValidator)
		{
			Content = global::Content.CARD_BOX_EVOLUTION_NEED_CARD;
			Title = "素材棋子 選擇";
            mTargetCard = targetCard;
			mTargetNeedItem = needItem;
			mUsingOtherMaterialList = usingOtherMaterialList;
			// A copy, so edits made before confirming leave mTargetNeedItem.SelectedCards as it
			// was.
			mSelectedMaterialList = new List<ImmutableCardModel>(mTargetNeedItem.SelectedCards);
            mEvolutionType = evolutionType;
			mResultStatus = resultStatus;
		}

		public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppeaerTask();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveStatusView();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

        protected override float GetCardBoxBottomMargin()
		{
            // Keeps the card box above the status view with a 10-unit gap; e.g. STAGE_H 1136 and a
            // view at y 1000 give a margin of 126.
            return LayoutUtils.STAGE_H - mStatus_mc.y - 10;
        }

		protected override bool CardBoxTabViewRequired()
		{
			return false;
		}

		protected override bool CardBoxHeaderRequired()
		{
			return false;
		}

		protected override List<CardBoxStateType> GetDisplayableCardBoxStateTypeList()
		{
			return new List<CardBoxStateType>{ CardBoxStateType.EVOLUTION_NEED_ITEM };
		}

		protected override ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
		{
			switch (newCardBoxState)
			{
				case CardBoxStateType.EVOLUTION_NEED_ITEM:
					// This is the only state this screen lists; any other type yields null.
					return new EvolutionNeedItemCardBoxState(mTargetCard, mTargetNeedItem);
			}

			return null;
		}


		protected override CardFilterInfoList CreateCurrentFilterInfoList()
		{
			switch (CurrentCardBoxStateType)
			{
				// 必要アイテムnグレードカードの場合はフィルターが必要ないので、nullを返す
				case CardBoxStateType.EVOLUTION_NEED_ITEM:
					return null;
			}

			return null;
		}

		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			switch(CurrentCardBoxStateType)
			{
				case CardBoxStateType.EVOLUTION_NEED_ITEM:
					return CardSortInfoFactory.GetEvolutionNeedItemCardBox();
			}
            return null;
        }

        protected override void OnSelectCard(CardThumbnail thumb)
        {
            // A long touch opens the detail screen and never toggles the selection.
            if (thumb.IsLongTouch)
            {
                PresentCardDetail(thumb);
                return;
            }

			if (thumb.Checked)
			{
				Uncheck(thumb.Card);
			}
			else
			{
				// alert制御を行うのでいったんチェックしない
				ConfirmThenCheck(thumb);
			}
        }

        protected override void DelegateAppearCard(int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);
        }

		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);
			// Recomputed on every refresh because the result depends on the current selection
			// count and the deck check.
			thumb.DisableReason = ValidateSelectable(thumb.Card);
            thumb.Checked = mSelectedMaterialList.Contains(thumb.Card);
		}

		private void StartAppeaerTask()
		{
			// The status view is added first so mStatus_mc is set before UpdateStatusView reads
			// it.
			AddViews();
			UpdateStatusView();
		}

		private void AddViews()
		{
			AddStatusView();
			AddCardBoxView();
		}

		private void AddStatusView()
		{
			// The first callback confirms: it resets the need item and re-adds each working pick
			// in order. The second clears the working list only.
			mStatus_mc = new EvolutionNeedItemStatusView(() =>
			{
				// 追加する前に一度変化したアイテムの必要枚数を初期枚数に戻し、変更したアイテムをリセット
				mTargetNeedItem.RemoveAllSelectedCards();

                mSelectedMaterialList.ForEach(card =>
				{
					mTargetNeedItem.AddSelectedCard(card);
                });

				NavigationController.PopViewController();
			}, () =>
			{
				ClearAll();
			});

			AddToBottomCenter(mStatus_mc, 10);
		}

		private void RemoveStatusView()
		{
			// Makes Disappear harmless when no status view exists, such as a second call.
			if (mStatus_mc == null)
			{
				return;
			}

			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

		private void ClearAll()
		{
			mSelectedMaterialList.Clear();
			// All visible thumbnails refresh because clearing can lift MAX_SELECTED and DECK
			// reasons from other cards.
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		private void UpdateStatusView()
		{
			// Shows required versus chosen, e.g. 3 needed and 1 picked.
			mStatus_mc.Update(mTargetNeedItem.NeedCount, mSelectedMaterialList.Count);
		}

		private void PresentCardDetail(CardThumbnail thumb)
		{
			// The navigation callback is empty; the second callback receives the sold card, or
			// null when the card was only locked or unlocked.
			PresentNavigatablePosessionCardDetail(thumb.Card as MutableCardModel, null, true, mDeckValidator, (toContent, targetCard) =>
			{
			}, (saledCard) =>
			{
				if (saledCard != null)
				{
					// カードボックスView上のカードを削除する
					RemoveCard(saledCard);

					// Also drops the sold card from the evolution check held by the shared result
					// status.
					mResultStatus.EvolutionCheck.RemoveSaledCard(saledCard);

					// 売った対象が、進化対象のカードの場合は、カードボックストップに遷移する
					if (mTargetCard == saledCard)
					{
						MainSceneHelper.SelectTab(TabContent.CARD_BOX, global::Content.CARD_BOX_EVOLUTION_TOP);
					}
					else
					{
						// 売ったカードが選択アイテムとして選んでいた場合、チェックを外す
						Uncheck(saledCard);
						// 売ったカードが差し替わるので、再設定する
						mCardBoxView_mc.ReloadVisibleThumbnails();
					}
				}
				else
				{
					// 売却ではなく、ロックやアンロックした場合
					// カードがロックされた場合、アイテムの選択が解除されるとする
					if (thumb.Card.IsProtect && thumb.Checked)
					{
						Uncheck(thumb.Card);
					}
					// The tapped slot reloads first, then every visible thumbnail updates its
					// check state and disable reason.
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
					UpdateVisibleThumbnails();
				}
			});
		}

		private void ConfirmThenCheck(CardThumbnail thumb)
		{
			var newCard = thumb.Card;

			// 入力不能

			if (thumb.DisableReason != CardDisableReason.OK)
			{
				// A card that cannot be picked only shows why and stays unchecked.
				ShowDisableReasonAlert(thumb.DisableReason, newCard);
				return;
			}

			// 入力可能採用不能

			var alertMessage = EvolutionValidator.GetCautionMessageWhenMaterialSelected(newCard, mDeckValidator);
			// A non-empty caution message makes the pick wait for the user; the card is checked
			// only if the positive button is chosen.
			if (! string.IsNullOrEmpty(alertMessage))
			{
				var alert = AlertsFactory.CreateEvolutionStateCheck(CameraHelper.AlertLayer, alertMessage, mEvolutionType == EvolutionType.COMBAT ? "闘化" : "進化", (IAlert alert_, int index) =>
				{
					if (alert_.IsSelectPositive)
					{
						Check(newCard);
					}
				});
				return;
			}

			// 入力可能採用可能

			Check(newCard);
		}

		private void Check(ImmutableCardModel newMaterial)
		{
			// No duplicate check here; callers reach this only for a thumbnail that was unchecked.
			mSelectedMaterialList.Add(newMaterial);
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		private void Uncheck(ImmutableCardModel card)
		{
            // Removing a card that is not in the list leaves it unchanged, so unchecking a sold
            // card that was never picked is harmless.
            mSelectedMaterialList.Remove(card);
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		/// <summary>
		/// The checks run in a fixed order and the first failure wins; e.g. a protected card that
		/// also fails the item match returns MISMATCH_ITEM.
		/// </summary>
		private CardDisableReason ValidateSelectable(ImmutableCardModel materialCard)
		{
			// 目的地 (進化されてしまわないように)
			if (mTargetCard == materialCard)
			{
				return CardDisableReason.EVOLUTION_TARGET;
			}

			if (! mTargetNeedItem.ValidateMaterialCard(materialCard))
			{
				return CardDisableReason.MISMATCH_ITEM;
			}

			if (materialCard.IsProtect)
			{
				return CardDisableReason.PROTECTED;
			}

            // 選択しているリストと使用中(別ネットワーク含めて)のカードリストをあわせてデッキ作成でき
            // なければNG
            List<ImmutableCardModel> mlist = new List<ImmutableCardModel>(mSelectedMaterialList);
            // The candidate is added to the current picks and the other items' materials, and then
            // the combined set must still allow a normal deck.
            mlist.Add(materialCard);
            mlist.AddRange(mUsingOtherMaterialList);
            if (!mDeckValidator.IsCreatableNormalDeck(mlist))
            {
                return CardDisableReason.DECK;
            }

			// リーダー
			if (mDeckValidator.IsUsingLeaderCard(materialCard))
			{
				return CardDisableReason.LEADER;
			}

			if (UserManager.Instance.User.Favorite.IsExist(materialCard))
			{
				return CardDisableReason.FAVORITE;
			}

			// 選択数が必要枚数に達していたら弾く
			if (mTargetNeedItem.NeedCount <= mSelectedMaterialList.Count)
			{
				// Once picks equal NeedCount, e.g. 2 of 2, every unpicked card shows MAX_SELECTED.
				// Checked cards show it too, but tapping a checked card unchecks it before this
				// reason is consulted.
				return CardDisableReason.MAX_SELECTED;
			}

			return CardDisableReason.OK;
		}

		private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
		{
			var layer = CameraHelper.AlertLayer;
			// Reasons without a case here, such as OK, show no alert.
			switch (reason)
			{
				case CardDisableReason.MAX_SELECTED:
					AlertsFactory.CreateCantEvolutionForTooManyItem(layer, mTargetNeedItem.NeedCount);
					break;
				case CardDisableReason.EVOLUTION_TARGET:
					AlertsFactory.CreateCantEvolutionForTarget(layer);
					break;
				case CardDisableReason.MISMATCH_ITEM:
					AlertsFactory.CreateCantEvolutionForMismatchItem(layer);
					break;
				case CardDisableReason.LEADER:
					var deckName = mDeckValidator.GetUsingDeckNameAsLeader(card);
					AlertsFactory.CreateCantEvolutionForUsingLeaderCard(layer, deckName);
					break;
				case CardDisableReason.FAVORITE:
					AlertsFactory.CreateCantEvolutionForFavoriteCard(layer);
					break;
                case CardDisableReason.DECK:
                    AlertsFactory.CreateCantEvolutionForCreateDeck(layer);
                    break;
                case CardDisableReason.PROTECTED:
                    AlertsFactory.CreateCantEvolutionForProtect(layer);
                    break;
			}
		}
	}
}
