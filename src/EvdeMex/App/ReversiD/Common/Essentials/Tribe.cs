/*
 * Card tribes; NONE, None and Neutral are all aliases of UNKNOWN at 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    
    //カード・スキルの種族定義
    public enum Tribe
    {
        UNKNOWN,
        GOD,
        DEMON,
        DRAGON,
        GIANT,
        ALL,
        NONE = UNKNOWN,
        None = UNKNOWN,
        Neutral = UNKNOWN,
    }
}
