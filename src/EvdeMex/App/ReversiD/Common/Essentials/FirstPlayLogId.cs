/*
 * Ids logged at milestones of the first play, from app start to its end.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// 初回プレイログID
    ///</summary>
    public enum FirstPlayLogId
    {
        UNKNOWN = 0,
        APP_START = 1,
        INTRO_BATTLE_START = 2,
        INTRO_BATTLE_END = 3,
        INTRO_END = 4,
        TRIBE_TEST_START = 5,
        TRIBE_TEST_SKIP = 6,
        TRIBE_TEST_RESULT = 7,
        TRIBE_TEST_END = 8,
        FIRST_BATTLE_START = 9,
        FIRST_BATTLE_1 = 10,
        FIRST_BATTLE_2 = 11,
        FIRST_BATTLE_3 = 12,
        FIRST_BATTLE_4 = 13,
        /// <summary>
        /// Values are set explicitly and 14, 15 and 17 have no member, so a log id cannot be worked
        /// out from member order.
        /// </summary>
        FIRST_PLAY_END = 16,
        OPENING_SKIP = 18,
    }
}
