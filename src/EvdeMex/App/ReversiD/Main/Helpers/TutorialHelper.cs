/*
 * Reads per-step tutorial flags from the user's tutorial status string, one character per
 * TutorialStatusBit, and exposes them as booleans. ValueAt maps a bit to a character and falls
 * back to REQUIRED when the string is empty or too short. As a result, a step whose position the
 * string does not reach reads as "0".
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class TutorialHelper
    {
        public const string REQUIRED = "0";

        public const string COMPLETE = "1";

        public static bool RequiredAutoDeck
        {
            get
            {
                // These two properties compare with REQUIRED, while later ones compare with
                // COMPLETE. A character other than "0" or "1" therefore reads as not required here
                // but as required there.
                return ValueAt(TutorialStatusBit.DECK_AUTO) == REQUIRED;
            }
        }

        public static bool RequiredDeckLeader
        {
            get
            {
                return ValueAt(TutorialStatusBit.DECK_LEADER) == REQUIRED;
            }
        }

        public static bool RequiredPowerUp
        {
            get
            {
                // For a user that LiliaNavHelper reports as valid, the power-up tutorial is never
                // required, whatever its status character.
                if (LiliaNavHelper.IsValidUser)
                {
                    return false;
                }
                return ValueAt(TutorialStatusBit.POWER_UP) == REQUIRED;
            }
        }

        public static bool RequiredTapPvPFriendBattleInNetCafeCampaign(string flag)
        {
            // The expected character comes from the caller, and any other value, including the
            // REQUIRED fallback, counts as required.
            return ValueAt(TutorialStatusBit.NETCAFE_CAMPAIGN) != flag;
        }

        public static bool RequiredTapPvPWithOthellonianCampaign(string flag)
        {
            return ValueAt(TutorialStatusBit.OTHELLONIAN_PVP_CAMPAIGN) != flag;
        }

        public static bool AvailableChangeDeviceIncentive
        {
            get
            {
                var value = ValueAt(TutorialStatusBit.CHANGE_DEVICE_INCENTIVE);
                return (value != COMPLETE);
            }
        }

        public static bool RequiredFavoriteNavigation
        {
            get
            {
                var value = ValueAt(TutorialStatusBit.FAVORITE_NAVIGATION);
                return (value != COMPLETE);
            }
        }

        public static bool RequiredClassMatchDeckAlert
        {
            get
            {
                var value = ValueAt(TutorialStatusBit.CLASSMATCH_DECK_ALERT);
                return (value != COMPLETE);
            }
        }

        public static string Status
        {
            get
            {
                return UserManager.Instance.User.TutorialStatus;
            }
        }

        public static string ValueAt(TutorialStatusBit bit)
        {
            // Enum values are one-based. For example, with Status "1101", a bit of value 3 maps to
            // index 2 and returns "0". A value of 5 or 0 is out of range and returns REQUIRED.
            var index = (int)bit - 1;
            var value = REQUIRED;
            if (!string.IsNullOrEmpty(Status) && 0 <= index && index < Status.Length)
            {
                value = Status.Substring(index, 1);
            }
            return value;
        }
    }
}
