/*
 * Gates card evolution. It checks whether a card has an evolution target at a given time, picks
 * one disable reason for an evolution attempt, and builds caution text for a card chosen as
 * material. The alert helper reports through its callback: true at once when a target exists,
 * false only after the cannot-evolve alert responds.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class EvolutionValidator
    {
        public static void ShowEvolveCardCheckAlertIfRequired(pumpkin.display.DisplayObjectContainer container_mc,
            ImmutableCardModel card, double now, System.Action<bool> callback)
        {
            // When a target exists, no alert is shown and the callback runs synchronously, before
            // this method returns.
            var exist = ExistEvolutionCard(card, now);
            if (exist)
            {
                callback(true);
            }
            else
            {
                AlertsFactory.CreateCannotEvolutionCard(CameraHelper.AlertLayer, (alert, index) =>
                {
                    // Runs for any alert button index, so the caller only learns that evolution is
                    // not possible.
                    callback(false);
                });
            }
        }

        public static bool ExistEvolutionCard(ImmutableCardModel card, double now)
        {
            return card.ExistEvolutionCard(now);
        }

        public static EvolveDisableReason GetEvolutionDisableReason(ImmutableCardModel baseCard, ImmutableEvolutionCardModel target)
        {
            bool maxLevel = baseCard.IsMaxLevel;
            bool hasAllNeedItems = target.HasAllNeedItems();
            // 最大レベルかどうか
            if (!maxLevel && !hasAllNeedItems)
            {
                // The combined reason is checked first, so both failures are reported together
                // instead of only the first one found.
                return EvolveDisableReason.MAX_LEVEL_AND_SHORT_NEED_ITEMS;
            }
            if (!maxLevel)
            {
                return EvolveDisableReason.MAX_LEVEL;
            }
            else if (!hasAllNeedItems)
            {
                return EvolveDisableReason.SHORT_NEED_ITEMS;
            }
            // Readiness of the selected items is checked only after both the level check and the
            // item check have passed.
            if (!target.IsEvolutionReadyCompleted())
            {
                return EvolveDisableReason.SELECT_NEED_ITEMS;
            }
            return EvolveDisableReason.OK;
        }

        public static string GetCautionMessageWhenMaterialSelected(ImmutableCardModel card, DeckValidator deckValidator)
        {
            // Each caution that applies adds one newline-terminated line. A card that is not busy,
            // not a helper and has no HP+ or ATK+ bonus yields an empty string.
            string message = string.Empty;
            bool isBusy = card.IsBusy;
            bool isHelper = UserManager.Instance.User.Helper.IsExist(card);
            bool hasPlus = card.HPPlus > 0 || card.AttackPlus > 0;

            if (isBusy)
            {
                // The deck name from the validator is inserted into the deck-in-use message
                // format.
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_USING_DECK) + "\n", deckValidator.GetUsingDeckName(card));
            }
            if (isHelper)
            {
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_USING_HELPER) + "\n");
            }
            if (hasPlus)
            {
                message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.EVOLUTION_HAS_PLUS) + "\n");
            }
            return message;
        }
    }
}
