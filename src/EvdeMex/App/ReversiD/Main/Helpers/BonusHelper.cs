/*
 * Works out the stamina required: half, rounded down, while the bonus list reports a half-stamina
 * bonus, otherwise the given amount.
 */
using EvdeMex.App.ReversiD.Models;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class BonusHelper
    {
        public static int GetRequiredStamina(int defaultStamina, ImmutableBonusListModel list)
        {
            // A null list counts as no bonus.
            if (list == null) return defaultStamina;
            return list.ExistHalfStaminaBonusNow() ? ConvertHalfStamina(defaultStamina) : defaultStamina;
        }

        public static int ConvertHalfStamina(int stamina)
        {
            // For example, 15 gives 7.5, which rounds down to 7, and 1 gives 0.
            return Mathf.FloorToInt(stamina * 0.5f);
        }
    }
}
