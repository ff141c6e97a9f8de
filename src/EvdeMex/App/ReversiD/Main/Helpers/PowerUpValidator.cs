/*
 * Decides whether a card can be powered up and which warnings a chosen material raises, reading
 * card models and the user's state from UserManager. GetPowerUpDisableReason feeds
 * ShowDisablePowerUpCheckAlertIfRequired, which turns a blocking reason into an alert and reports
 * the outcome through a callback. The two material-status methods return lists of flags, so
 * several warnings can apply to one material at once. The same-skill and skill-fairy checks are
 * shared by those methods and by the skill level-up material predicates. The instance methods hand
 * material validation to a PowerUpMaterialValidator that is created lazily and given the
 * DeckValidator passed to the constructor.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
	public class PowerUpValidator
	{
		/// <summary>
		/// Material cap: IsMaxSelected reports true once the list holds 8 or more cards.
		/// </summary>
		public const int MAX_MATERIAL_CARDS = 8;

		public DeckValidator DeckValidator { get; private set; }

		/// <summary>
		/// Created on first use by either ValidateMaterials or GetValidationUselessMessage, then
		/// reused by both.
		/// </summary>
		private PowerUpMaterialValidator mMaterialValidtor;

		public PowerUpValidator(DeckValidator deckValidator)
		{
			DeckValidator = deckValidator;
		}

		/// <summary>
		/// The callback gets true, synchronously, only when the reason is OK. Reinforce-type and
		/// max-level cards get false after their alert closes. Any other reason gets false at once,
		/// with no alert.
		/// </summary>
		public static void ShowDisablePowerUpCheckAlertIfRequired(
			pumpkin.display.DisplayObjectContainer container_mc,
			ImmutableCardModel targetCard,
			Action<bool> callback
		)
		{
			var reason = GetPowerUpDisableReason(targetCard);
			if (reason == CardDisableReason.OK)
			{
				callback(true);
				return;
			}

			switch (reason)
			{
				case CardDisableReason.REINFORCE_CARDTYPE:
					AlertsFactory.CreatePowerUpReinforeceType(container_mc, (alert, index) =>{
						callback(false);
					});
					break;
				case CardDisableReason.MAX_LEVEL:
					AlertsFactory.CreatePowerUpMaxLevelAlready(container_mc, (alert, index) =>{
						callback(false);
					});
					break;
				default:
					callback(false);
					break;
			}
		}

		/// <summary>
		/// The reinforce card type is checked first, so such a card is refused even when it could
		/// still grow. Any other card is refused with MAX_LEVEL only when every axis is full:
		/// level, both skills, HP plus and attack plus. Any axis with room left returns OK. For
		/// example, with level and skills at max and HPPlus 90 of MaxHPPlus 99, the result is OK.
		/// </summary>
		public static CardDisableReason GetPowerUpDisableReason(
			ImmutableCardModel card
		)
		{
			if (card.CardType == StaticData.Instance.ReinforceCardType)
			{
				return CardDisableReason.REINFORCE_CARDTYPE;
			}

			if (!card.IsMaxLevel)
			{
				return CardDisableReason.OK;
			}
			if (!IsMaxLevelSkill(card.Skill_Primary))
			{
				return CardDisableReason.OK;
			}
			if (!IsMaxLevelSkill(card.Skill_Secondary))
			{
				return CardDisableReason.OK;
			}
			if (card.HPPlus < card.MaxHPPlus)
			{
				return CardDisableReason.OK;
			}
			if (card.AttackPlus < card.MaxAttackPlus)
			{
				return CardDisableReason.OK;
			}
			return CardDisableReason.MAX_LEVEL;
		}

		/// <summary>
		/// A null reference counts as maxed, so a card without that skill slot never keeps the
		/// power-up open.
		/// </summary>
		public static bool IsMaxLevelSkill(ISkillDef skill)
		{
			if (skill == null) return true;
			return skill.IsMaxLevel;
		}

		/// <summary>
		/// Warns about plus values. addHPPlus and addATKPlus are the material's own additions, and
		/// currentHPPlus and currentATKPlus are compared against the remaining room. For example,
		/// with MaxHPPlus 99, HPPlus 95, currentHPPlus 6 and addHPPlus 3, the room is 99-95-6 = -2,
		/// so OVERFLOW_HP_PLUS is added. If HPPlus were already 99, ALREADY_OVERFLOW_HP_PLUS would
		/// be added instead, and the plain overflow flag would be suppressed. An empty list means
		/// no warnings.
		/// </summary>
		public static List<PowerUpMaterialStatus> GetPowerUpMaterialStatusWhenCheckedPlus(
			ImmutableCardModel baseCard,
			ImmutableCardModel material,
			int addHPPlus,
			int addATKPlus,
			int currentHPPlus,
			int currentATKPlus
		)
		{
			// Set when the material itself carries any HP or attack plus, and it is reported as
			// HAS_PLUS.
			var usingDeck = (material.HPPlus > 0 || material.AttackPlus > 0);
			var maxOverHP = (baseCard.HPPlus >= baseCard.MaxHPPlus && addHPPlus > 0);
			var maxOverATK = (baseCard.AttackPlus >= baseCard.MaxAttackPlus && addATKPlus > 0);
			var overHP = (baseCard.MaxHPPlus - baseCard.HPPlus - currentHPPlus < 0 && addHPPlus > 0);
			var overATK = (baseCard.MaxAttackPlus - baseCard.AttackPlus - currentATKPlus < 0 && addATKPlus > 0);

			var result = new List<PowerUpMaterialStatus>();
			if (usingDeck) result.Add(PowerUpMaterialStatus.HAS_PLUS);
			if (maxOverHP) result.Add(PowerUpMaterialStatus.ALREADY_OVERFLOW_HP_PLUS);
			if (maxOverATK) result.Add(PowerUpMaterialStatus.ALREADY_OVERFLOW_ATK_PLUS);
			if (!maxOverHP && overHP) result.Add(PowerUpMaterialStatus.OVERFLOW_HP_PLUS);
			if (!maxOverATK && overATK) result.Add(PowerUpMaterialStatus.OVERFLOW_ATK_PLUS);

			return result;
		}

		/// <summary>
		/// Busy materials are flagged USING_DECK, and materials registered as the user's helper are
		/// flagged USING_HELPER. Skill alerts fire only when the material would actually feed that
		/// slot, either through the same skill id or a fairy aimed at it. The MAX alerts fire when
		/// that skill is already at max level. The RATE alerts fire when the rate before was
		/// already at least 1.0 and the current rate rose, for example from 1.0 to 1.25.
		/// </summary>
		public static List<PowerUpMaterialStatus> GetPowerUpMaterialStatusWhenChecked(
			ImmutableCardModel powerUpCard,
			ImmutableCardModel material,
			double beforeSkillRate,
			double beforeComboSkillRate,
			double currentSkillRate,
			double currentComboSkillRate
		)
		{
			var results = new List<PowerUpMaterialStatus>();

			var usingDeck = material.IsBusy;
			var usingHelper = UserManager.Instance.User.Helper.IsExist(material);

			if(usingDeck)
				results.Add(PowerUpMaterialStatus.USING_DECK);
			if (usingHelper)
				results.Add(PowerUpMaterialStatus.USING_HELPER);

			var maxSkill = IsMaxLevelSkill(powerUpCard.Skill_Primary);
			var maxComboSkill = IsMaxLevelSkill(powerUpCard.Skill_Secondary);
			var isSameSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Primary, material.Skill_Primary);
			var isSameComboSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Secondary, material.Skill_Secondary);
			var isSkillFairy = ValidateSkillFairy(powerUpCard, material);
			var isComboSkillFairy = ValidateComboSkillFairy(powerUpCard, material);

			// スキルレベルMax系
			if (maxSkill)
			{
				if (isSameSkill || isSkillFairy)
				{
					results.Add(PowerUpMaterialStatus.ALERT_MAX_SKILL);
				}
			}
			if (maxComboSkill)
			{
				if (isSameComboSkill || isComboSkillFairy)
				{
					results.Add(PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL);
				}
			}

			// スキル強化系
			if (beforeSkillRate >= 1.0 && currentSkillRate > beforeSkillRate)
			{
				if (isSameSkill || isSkillFairy)
				{
					results.Add(PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE);
				}
			}
			if (beforeComboSkillRate >= 1.0 && currentComboSkillRate > beforeComboSkillRate)
			{
				if (isSameComboSkill || isComboSkillFairy)
				{
					results.Add(PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE);
				}
			}

			return results;
		}

		/// <summary>
		/// Only NullSkillDef instances count as empty; a null reference gives false, because `is`
		/// is false for null.
		/// </summary>
		public static bool IsNullSkill(ISkillDef skill)
		{
			return skill is NullSkillDef;
		}

		/// <summary>
		/// Two empty skills never match, even though they could share an Id.
		/// </summary>
		public static bool IsNotNullAndSameSkill(ISkillDef skill_1, ISkillDef skill_2)
		{
			if (IsNullSkill(skill_1)) return false;
			if (IsNullSkill(skill_2)) return false;
			return skill_1.Id == skill_2.Id;
		}

		public static bool IsShortGold(
			ImmutablePowerUpCheckModel check,
			ImmutableCardModel powerUpCard,
			List<ImmutableCardModel> materials
		)
		{
			return ShortGold(check, powerUpCard, materials) > 0;
		}

		/// <summary>
		/// Positive values are the gold shortfall; zero or negative means the user can pay. For
		/// example, a need of 5000 against 3200 gold gives 1800. The count passed on is the number
		/// of materials plus one.
		/// </summary>
		public static long ShortGold(
			ImmutablePowerUpCheckModel check,
			ImmutableCardModel powerUpCard,
			List<ImmutableCardModel> materials
		)
		{
			var needGold = check.CalculateNeedGold(powerUpCard, materials.Count + 1);
			return needGold - UserManager.Instance.User.Gold;
		}

		public static bool IsMaxSelected(List<ImmutableCardModel> materials)
		{
			return materials.Count >= MAX_MATERIAL_CARDS;
		}

		/// <summary>
		/// Needs a non-empty primary skill on the base card, and a positive fairy rate from the
		/// material's primary skill.
		/// </summary>
		public static bool ValidateSkillFairy(ICard powerUpCard, ICard material)
		{
			if (IsNullSkill(powerUpCard.Skill_Primary)) return false;
			return GetSkillFairyLevelUpRate(powerUpCard, material) > 0.0f;
		}

		public static bool ValidateComboSkillFairy(ICard powerUpCard, ICard material)
		{
			if (IsNullSkill(powerUpCard.Skill_Secondary)) return false;
			return GetComboSkillFairyLevelUpRate(powerUpCard, material) > 0.0f;
		}

		public static float GetSkillFairyLevelUpRate(ICard powerUpCard, ICard material)
		{
			return GetSkillFairyLevelUpRate(powerUpCard, material.Skill_Primary, ExtentionTarget.SKILL);
		}

		public static float GetComboSkillFairyLevelUpRate(ICard powerUpCard, ICard material)
		{
			return GetSkillFairyLevelUpRate(powerUpCard, material.Skill_Secondary, ExtentionTarget.COMBO);
		}

		/// <summary>
		/// Returns 0 when the base card's targeted slot is empty, the material skill has no
		/// available extension, the extension aims at the other slot, or its tribe is neither ALL
		/// nor the base card's tribe. Otherwise it returns the extension's Value.
		/// </summary>
		private static float GetSkillFairyLevelUpRate(ICard powerUpCard, ISkillDef skill, ExtentionTarget target)
		{
			if (target == ExtentionTarget.SKILL && IsNullSkill(powerUpCard.Skill_Primary)) return 0.0f;
			if (target == ExtentionTarget.COMBO && IsNullSkill(powerUpCard.Skill_Secondary)) return 0.0f;
			
			var extentionInfo = SkillExtendUtils.GetExtentionInfo(skill);
			if (!extentionInfo.IsAvarable) return 0.0f;
			if (extentionInfo.Target != target) return 0.0f;
			if (extentionInfo.Tribe != Tribe.ALL && extentionInfo.Tribe != powerUpCard.Tribe) return 0.0f;

			return extentionInfo.Value;
		}

		/// <summary>
		/// Looser than the rate checks: any available extension on either skill counts, whatever
		/// its target or tribe.
		/// </summary>
		public static bool IsSkillFairyCard(ICard card)
		{
			if (SkillExtendUtils.GetExtentionInfo(card.Skill_Primary).IsAvarable) return true;
			if (SkillExtendUtils.GetExtentionInfo(card.Skill_Secondary).IsAvarable) return true;
			return false;
		}

		/// <summary>
		/// The material qualifies through the same primary skill id, or through a fairy whose
		/// extension applies to the primary skill.
		/// </summary>
		public static bool IsValidSkillLevelUpMaterial(ICard baseCard, ICard materialCard)
		{
			var isSameSkill = IsNotNullAndSameSkill(baseCard.Skill_Primary, materialCard.Skill_Primary);
			if (isSameSkill) return true;
			return ValidateSkillFairy(baseCard, materialCard);
		}

		public static bool IsValidComboSkillLevelUpMaterial(ICard baseCard, ICard materialCard)
		{
			var isSameSkill = IsNotNullAndSameSkill(baseCard.Skill_Secondary, materialCard.Skill_Secondary);
			if (isSameSkill) return true;
			return ValidateComboSkillFairy(baseCard, materialCard);
		}

		/// <summary>
		/// The reason comes from PowerUpMaterialValidator, which is given this instance's
		/// DeckValidator.
		/// </summary>
		public CardDisableReason ValidateMaterials(
			ImmutablePowerUpCheckModel check,
			ImmutableCardModel powerUpCard,
			List<ImmutableCardModel> materials,
			ImmutableCardModel newMaterial
		)
		{
			if (mMaterialValidtor == null) mMaterialValidtor = new PowerUpMaterialValidator();
			var result = mMaterialValidtor.Validate(DeckValidator, check, powerUpCard, materials, newMaterial);
			return result;
		}

		public string GetValidationUselessMessage(
			ImmutablePowerUpCheckModel check,
			ImmutableCardModel powerUpCard,
			List<ImmutableCardModel> materials,
			ImmutableCardModel newMaterial
		)
		{
			if (mMaterialValidtor == null) mMaterialValidtor = new PowerUpMaterialValidator();
			var result = mMaterialValidtor.GetDisableUselessMessage(DeckValidator, check, powerUpCard, materials, newMaterial);
			return result;
		}
	}
}
