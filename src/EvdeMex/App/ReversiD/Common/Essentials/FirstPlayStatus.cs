/*
 * First-play tutorial stages in order; UNKNOWN is -1, so INTRO is 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// 初回チュートリアルの進行状況
    ///</summary>
    public enum FirstPlayStatus
    {
        UNKNOWN = -1,
        INTRO = 0,
        INTRO_BATTLE = 1,
        TRIBE_TEST = 2,
        FIRST_BATTLE_START = 3,
        FIRST_BATTLE_1 = 4,
        FIRST_BATTLE_2 = 5,
        FIRST_BATTLE_3 = 6,
        FIRST_BATTLE_4 = 7,
        GACHA = 8,
        REGIST_USER_NAME = 9,
        COMPLETED = 10,
        /// <summary>
        /// COMPETE is an alias of COMPLETED and shares the value 10.
        /// </summary>
        COMPETE = COMPLETED,
    }
}
