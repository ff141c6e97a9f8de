/*
 * Class match modes: normal, promotion, and ranking play.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum ClassMatchMode
    {
        NORMAL, //通常
        PROMOTION, //昇級モード
        RANKING, //レーティング
    }
}
