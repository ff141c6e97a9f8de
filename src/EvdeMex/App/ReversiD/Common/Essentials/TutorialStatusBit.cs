/*
 * Tutorial progress markers with gaps in their values: 7, 12 to 15, 17 and 21 have no member.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum TutorialStatusBit
    {
        UNKNOWN,
        BATTLE_1,
        BATTLE_2,
        BATTLE_3,
        BATTLE_4,
        BATTLE_5,
        BATTLE_6,
        CLASS_MATCH_RELEASED = 8,
        DECK_AUTO,
        DECK_LEADER,
        POWER_UP,
        INTRODUCE_CAMPAIGN = 16,
        CLASS_UP_BR_2 = 18,
        CLASS_UP_BR_1,
        NETCAFE_CAMPAIGN,
        OTHELLONIAN_PVP_CAMPAIGN = 22,
        CHANGE_DEVICE_INCENTIVE,
        FAVORITE_NAVIGATION,
        CLASSMATCH_DECK_ALERT,
        /// <summary>
        /// NONE is an alias of UNKNOWN and shares the value 0.
        /// </summary>
        NONE = UNKNOWN
    }
}
