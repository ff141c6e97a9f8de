/*
 * Sources of HP change, from standard attacks through poison, curse, counter, heal and drain.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// 通常とは違う数値の変動を行った際に使用する
    ///</summary>
    public enum HP_ModifierType
    {
                UNKNOWN,
                STANDARD_ATK,
                SPECIAL_CELL_DMG,
                SACRIFICE,
                POISON,
                DAMAGE,
                CURSE_DAMAGE,
                COUNTER,
                HEAL,
                DRAIN,
                CURSE,
        /// <summary>
        /// NONE is an alias of UNKNOWN and shares the value 0.
        /// </summary>
        NONE = UNKNOWN,
    };
}
