/*
 * Paid item kinds: recovery, continuing a game, and adding a card box slot.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// 課金アイテムの種類をenum化したもの
    ///</summary>
    public enum VCItemId
    {
        UNKNOWN,
        RECOVERY,
        CONTINUEGAME,
        ADDCARDBOXSLOT
    }
}
