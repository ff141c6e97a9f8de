/*
 * Search filter tribes. OTHER shares the value 4 with Tribe.GIANT, and there is no ALL.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// カードの検索に使用するフィルター（属性単位で定義）
    ///</summary>
    public enum TribeFilter
    {
        UNKNOWN,
        GOD,
        DEMON,
        DRAGON,
        OTHER,
    }
}
