/*
 * EVENT_COIN, value 3, is a third coin kind beyond the two the summary names.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// 現在アカウントがあるのがリバコイン用アカウントか、バトルコイン用アカウントかを区別する
    ///</summary>
    public enum ShopType
    {
        UNKNOWN,
        REVERSE_COIN,
        BATTLE_COIN,
        EVENT_COIN,
    }
}
