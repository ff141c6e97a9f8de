/*
 * Screen-transition outcomes: plain moves, quest and PvP banner routes, restrictions for each
 * mode, and processing and error states.
 */
namespace EvdeMex.App.ReversiD.Bridge
{
    public enum TransitionStatus
    {
        UNKNOWN,
        PROCCESING,
        NORMAL, //通常の画面遷移
        TO_QUEST, //クエストへのバナー、導線
        TO_PVP, //PvPへのバナー、導線
        RESTRICTION_FRIENDS, //フレンドへの制約
        RESTRICTION_CLASSMATCH, //クラスマへの制約
        RESTRICTION_COLOSSEUM, //コロシアムへの制約
        RESTRICTION_PVPCUP, //PVPカップへの制約（予備用）
        ERROR,
        RESTRICTION_PVP, //その他のPvPへの制約
        /// <summary>
        /// The last three names are aliases that share the values of RESTRICTION_COLOSSEUM,
        /// RESTRICTION_CLASSMATCH and RESTRICTION_PVPCUP, so a comparison cannot tell an alias from
        /// its target.
        /// </summary>
        RESTRICTION_CHAMPIONSHIP = RESTRICTION_COLOSSEUM,
        RESTRICTION_MIGHTY = RESTRICTION_CLASSMATCH,
        RESTRICTION_PIKACHU = RESTRICTION_PVPCUP,
    }
}
