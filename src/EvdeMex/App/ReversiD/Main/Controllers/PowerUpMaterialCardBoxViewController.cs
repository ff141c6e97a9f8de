/*
 * Keeps the list of picked material cards for a power-up and rebuilds everything shown from that
 * list. Each thumbnail's disable reason and checked flag are worked out again on every refresh,
 * and after each Check, Uncheck or ClearAll the status view is updated with the gold, EXP, level,
 * skill-rate and plus figures for the current picks. A tap on an unchecked card goes through
 * ValidateSelectable, then through any caution lines, before it is added. The status view's
 * confirm action passes a copy of the list to the completion callback. Starting in SAME_SKILL
 * limits the box to that one state and hides the tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Screen for picking the material cards of a power-up. Picks live only in
	/// mSelectedMaterialList, shown with their effect in the status view, until its confirm action
	/// hands them to the callback; leaving otherwise keeps the power-up screen's selection.
	/// The same-skill box shows only the cards that raise the target's skill, without tabs.
	/// </summary>
	public class PowerUpMaterialCardBoxViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// This is the requested starting state; SAME_SKILL also switches the box into single-state
		/// mode with no tabs.
		/// </summary>
		private CardBoxStateType mFirstCardBoxStateType;
		private PowerUpValidator mPowerUpValidator;
		private ImmutablePowerUpCheckModel mPowerUpCheck;
		private ImmutableCardModel mTargetCard;
		private List<ImmutableCardModel> mSelectedMaterialList;
		private Action<List<ImmutableCardModel>> mCompleteCallback;

		private PowerUpMaterialsStatusView mStatus_mc;

		public PowerUpMaterialCardBoxViewController(DisplayObjectContainer container, CardBoxStateType cardBoxStateType, PowerUpValidator powerUpValidator, ImmutablePowerUpCheckModel powerUpCheck, ImmutableCardModel targetCard, List<ImmutableCardModel> materialList, Action<List<ImmutableCardModel>> completeCallback)
			: base(container, DeckType.NORMAL, powerUpValidator.DeckValidator)
		{
			Content = global::Content.CARD_BOX_POWER_UP_MATERIALS;
			Title = "強化 素材棋子選擇";
			mFirstCardBoxStateType = cardBoxStateType;
			mPowerUpValidator = powerUpValidator;
			mPowerUpCheck = powerUpCheck;
			mTargetCard = targetCard;
			// A null list becomes empty so that Contains, Add and Count never meet null.
			mSelectedMaterialList = materialList ?? new List<ImmutableCardModel>();
			mCompleteCallback = completeCallback;
		}

		public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			AddViews();
			// The status view is filled only after AddViews has created it; UpdateStatusView does
			// nothing while the view is null.
			UpdateStatusView();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			// The status view is removed when the screen disappears and is built again by AddViews
			// on the next Appear.
			RemoveStatusView();
		}

		public override void Destroy()
		{
			RemoveStatusView();
			// The callback is cleared so that a confirm arriving after Destroy does nothing.
			mCompleteCallback = null;
			base.Destroy();
		}

		protected override float GetCardBoxBottomMargin()
		{
			// The status view is added before the card box, so its top sets the box bottom.
			return LayoutUtils.STAGE_H - mStatus_mc.y - 10;
		}

		protected override bool CardBoxTabViewRequired()
		{
			return mFirstCardBoxStateType != CardBoxStateType.SAME_SKILL;
		}

		protected override List<CardBoxStateType> GetDisplayableCardBoxStateTypeList()
		{
			if (mFirstCardBoxStateType == CardBoxStateType.SAME_SKILL)
			{
				return new List<CardBoxStateType> { CardBoxStateType.SAME_SKILL };
			}
			return base.GetDisplayableCardBoxStateTypeList();
		}

		protected override CardBoxStateType GetFirstCardBoxStateType()
		{
			// If the requested state is not one that can be shown, the base class picks the first
			// state instead.
			if (GetDisplayableCardBoxStateTypeList().Contains(mFirstCardBoxStateType))
			{
				return mFirstCardBoxStateType;
			}
			return base.GetFirstCardBoxStateType();
		}

		protected override ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
		{
			if (newCardBoxState == CardBoxStateType.SAME_SKILL)
			{
				// This state is built from the target card, which decides which cards count as
				// same-skill.
				return new SameSkillCardBoxState(mTargetCard);
			}
			return base.CreateCardBoxState(newCardBoxState);
		}

		protected override CardFilterInfoList CreateCurrentFilterInfoList()
		{
			return CardFilterFactory.CreatePowerUpMaterialCardBox(mTargetCard, mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, CurrentCardBoxStateType);
		}

		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			return CardSortInfoFactory.GetPowerUpMaterialCardBox(CurrentCardBoxStateType);
		}

		protected override void OnSelectCard(CardThumbnail thumb)
		{
			// A long touch only opens the detail; the picks are left as they are.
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
				// Checked only after the alerts below have let it through.
				ConfirmThenCheck(thumb);
			}
		}

		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			// Each thumbnail that comes into view gets its reason and checked flag from the
			// current picks.
			UpdateThumbnail(thumb);
		}

		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);
			// The reason depends on the current picks, so every refresh works it out again.
			thumb.DisableReason = ValidateSelectable(thumb.Card);
			// The checked flag comes from list membership, using the list's equality for the card
			// model.
			thumb.Checked = mSelectedMaterialList.Contains(thumb.Card);
		}

		private void AddViews()
		{
			// The status view is added first because GetCardBoxBottomMargin reads its y when the
			// card box is laid out.
			AddStatusView();
			AddCardBoxView();
		}

		private void AddStatusView()
		{
			// Any earlier status view is removed first, so a repeated Appear never leaves two.
			RemoveStatusView();
			mStatus_mc = new PowerUpMaterialsStatusView(() =>
			{
				if (mCompleteCallback != null)
				{
					// The callback gets a copy, so later changes to the picks do not change the
					// list it was given.
					mCompleteCallback(new List<ImmutableCardModel>(mSelectedMaterialList));
				}
			}, () =>
			{
				ClearAll();
			}, () =>
			{
				// The detail is given a mutable copy of the target card.
				PresentOthersCardDetail(mTargetCard.CopyAsMutableCardModel());
			});
			AddToBottomCenter(mStatus_mc, 10);
		}

		private void RemoveStatusView()
		{
			if (mStatus_mc == null)
			{
				return;
			}
			// The view is destroyed, then detached if it has a parent, and the field is cleared so
			// later calls return early.
			mStatus_mc.Destroy();
			if (mStatus_mc.parent != null)
			{
				mStatus_mc.parent.removeChild(mStatus_mc);
			}
			mStatus_mc = null;
		}

		private void UpdateStatusView()
		{
			if (mStatus_mc == null)
			{
				return;
			}
			var materials = mSelectedMaterialList;
			// Every figure comes from the target card and the current picks; the gold depends only
			// on how many cards are picked.
			mStatus_mc.Update(
				mTargetCard,
				mPowerUpCheck.CalculateNeedGold(mTargetCard, materials.Count),
				mPowerUpCheck.CalculateActualObtainEXPAfter(mTargetCard, materials),
				mPowerUpCheck.CalculateEXPProgressAfter(mTargetCard, materials),
				mPowerUpCheck.CalculateAtainLevelAfter(mTargetCard, materials),
				mPowerUpCheck.CalculateNextLevelEXPAfter(mTargetCard, materials),
				mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mTargetCard, materials),
				mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mTargetCard, materials),
				mPowerUpCheck.CalculateAvailableHPPlus(mTargetCard, materials),
				mPowerUpCheck.CalculateAvailableATKPlus(mTargetCard, materials));
		}

		private void ClearAll()
		{
			// Each change edits the list first, then refreshes the thumbnails and then the status
			// view, so both show the new picks.
			mSelectedMaterialList.Clear();
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		private void Check(ImmutableCardModel material)
		{
			// OnSelectCard sends checked cards to Uncheck, so this path adds only cards that are
			// not yet picked.
			mSelectedMaterialList.Add(material);
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		private void Uncheck(ImmutableCardModel material)
		{
			// Removing a card that is not picked changes nothing, and both refreshes still run.
			mSelectedMaterialList.Remove(material);
			UpdateVisibleThumbnails();
			UpdateStatusView();
		}

		private void PresentCardDetail(CardThumbnail thumb)
		{
			PresentNavigatablePosessionCardDetail(thumb.Card as MutableCardModel, null, true, mDeckValidator, (toContent, targetCard) =>
			{
			}, (saledCard) =>
			{
				// A sold card leaves both the box and the picks; Uncheck is harmless if it was
				// never picked.
				if (saledCard != null)
				{
					RemoveCard(saledCard);
					Uncheck(saledCard);
					mCardBoxView_mc.ReloadVisibleThumbnails();
				}
				else
				{
					// A card locked in the detail cannot stay a material.
					if (thumb.Card.IsProtect && thumb.Checked)
					{
						Uncheck(thumb.Card);
					}
					// Only this thumbnail is reloaded, then every visible thumbnail's reason and
					// check are worked out again.
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
					UpdateVisibleThumbnails();
				}
			});
		}

		/// <summary>
		/// A card that cannot be used shows why; one that can but would waste something (deck or
		/// helper use, maxed skill, plus values over the cap) asks first; any other is checked.
		/// </summary>
		private void ConfirmThenCheck(CardThumbnail thumb)
		{
			var material = thumb.Card;

			// The reason was set by the last UpdateThumbnail, so it reflects the picks at the last
			// refresh.
			if (thumb.DisableReason != CardDisableReason.OK)
			{
				ShowDisableReasonAlert(thumb.DisableReason, material);
				return;
			}

			string message = GetCautionMessage(material);
			if (!string.IsNullOrEmpty(message))
			{
				// The card is added only on the positive choice; any other choice leaves the picks
				// unchanged.
				AlertsFactory.CreatePowerUpStateCheck(CameraHelper.AlertLayer, message, (IAlert alert, int index) =>
				{
					if (alert.IsSelectPositive)
					{
						Check(material);
					}
				});
				return;
			}

			Check(material);
		}

		private string GetCautionMessage(ImmutableCardModel material)
		{
			var materials = mSelectedMaterialList;
			// The skill rates with and without the candidate are compared, so the caution reflects
			// what adding this card changes.
			var withMaterial = new List<ImmutableCardModel>(materials) { material };

			var statusList = PowerUpValidator.GetPowerUpMaterialStatusWhenChecked(
				mTargetCard, material,
				mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mTargetCard, materials),
				mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mTargetCard, materials),
				mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mTargetCard, withMaterial),
				mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mTargetCard, withMaterial));
			// Caution statuses about plus values are added after the skill ones, so their lines
			// appear later in the message.
			statusList.AddRange(PowerUpValidator.GetPowerUpMaterialStatusWhenCheckedPlus(
				mTargetCard, material,
				mPowerUpCheck.CalculateHPPlus(material),
				mPowerUpCheck.CalculateATKPlus(material),
				mPowerUpCheck.CalculateHPPlus(materials),
				mPowerUpCheck.CalculateATKPlus(materials)));

			// Statuses with no message are dropped and the rest are joined with newlines; an empty
			// result means the card is checked with no alert.
			var lines = statusList.Select(status => ToCautionLine(status, material)).Where(line => !string.IsNullOrEmpty(line));
			return string.Join("\n", lines.ToArray());
		}

		private string ToCautionLine(PowerUpMaterialStatus status, ImmutableCardModel material)
		{
			switch (status)
			{
				case PowerUpMaterialStatus.USING_DECK:
					return string.Format(AlertDefinition.Message.CONFIRM_POWER_UP_USING_DECK.ToMessage(), mDeckValidator.GetUsingDeckName(material));
				case PowerUpMaterialStatus.USING_HELPER:
					return AlertDefinition.Message.CONFIRM_POWER_UP_USING_HELPER.ToMessage();
				case PowerUpMaterialStatus.ALERT_MAX_SKILL:
					return AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL.ToMessage();
				case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL:
					return AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL.ToMessage();
				case PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE:
					return AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE.ToMessage();
				case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE:
					return AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE.ToMessage();
				case PowerUpMaterialStatus.HAS_PLUS:
					return AlertDefinition.Message.CONFIRM_POWER_UP_HAS_PULS.ToMessage();
				case PowerUpMaterialStatus.ALREADY_OVERFLOW_HP_PLUS:
					return AlertDefinition.Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS.ToMessage();
				case PowerUpMaterialStatus.ALREADY_OVERFLOW_ATK_PLUS:
					return AlertDefinition.Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS.ToMessage();
				case PowerUpMaterialStatus.OVERFLOW_HP_PLUS:
					return string.Format(AlertDefinition.Message.CONFIRM_POWER_UP_OVERFLOW_HP_PLUS.ToMessage(), mTargetCard.MaxHPPlus);
				case PowerUpMaterialStatus.OVERFLOW_ATK_PLUS:
					return string.Format(AlertDefinition.Message.CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS.ToMessage(), mTargetCard.MaxAttackPlus);
			}
			// Any status not listed gives null, and GetCautionMessage filters it out.
			return null;
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure is returned; MAX_SELECTED comes last so
		/// a full selection does not hide a more specific reason.
		/// </summary>
		private CardDisableReason ValidateSelectable(ImmutableCardModel material)
		{
			// The target is refused whether it is the same reference or another model with the
			// same UqId.
			if (mTargetCard == material || mTargetCard.UqId == material.UqId)
			{
				return CardDisableReason.POWERUP_TARGET;
			}

			if (material.IsProtect)
			{
				return CardDisableReason.PROTECTED;
			}

			// The deck test includes the candidate, so it asks whether a normal deck can still be
			// built once this card is also used up.
			var list = new List<ImmutableCardModel>(mSelectedMaterialList) { material };
			if (!mDeckValidator.IsCreatableNormalDeck(list))
			{
				return CardDisableReason.DECK;
			}

			if (mDeckValidator.IsUsingLeaderCard(material))
			{
				return CardDisableReason.LEADER;
			}

			if (UserManager.Instance.User.Favorite.IsExist(material))
			{
				return CardDisableReason.FAVORITE;
			}

			// The limit is tested on the picks without the candidate, and it comes last so that a
			// more specific reason is shown first.
			if (PowerUpValidator.IsMaxSelected(mSelectedMaterialList))
			{
				return CardDisableReason.MAX_SELECTED;
			}

			return CardDisableReason.OK;
		}

		private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
		{
			var layer = CameraHelper.AlertLayer;
			// OK and any other reason without a case show no alert.
			switch (reason)
			{
				case CardDisableReason.MAX_SELECTED:
					AlertsFactory.CreateCantPowerUpForTooMany(layer, PowerUpValidator.MAX_MATERIAL_CARDS);
					break;
				case CardDisableReason.POWERUP_TARGET:
					AlertsFactory.CreateCantPowerUpForTarget(layer);
					break;
				case CardDisableReason.LEADER:
					AlertsFactory.CreateCantPowerUpForUsingLeaderCard(layer, mDeckValidator.GetUsingDeckNameAsLeader(card));
					break;
				case CardDisableReason.FAVORITE:
					AlertsFactory.CreateCantPowerUpForFavoriteCard(layer);
					break;
				case CardDisableReason.DECK:
					AlertsFactory.CreateCantPowerUpForDeckCreate(layer);
					break;
				case CardDisableReason.PROTECTED:
					AlertsFactory.CreateCantPowerUpForProtectedMaterial(layer);
					break;
			}
		}
	}
}
