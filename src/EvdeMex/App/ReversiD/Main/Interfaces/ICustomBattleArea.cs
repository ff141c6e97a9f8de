/*
 * A battle area set up by a promoter, adding to IBattleArea: the bet coin, boards, player capacity
 * and needed count, password and tag, points, win streak, tickers and a top ranking.
 * ExistsPassword lets a caller ask whether a password is set without reading it.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICustomBattleArea : IBattleArea
    {
        int BetBattleCoin { get; }
        List<string> BoardIdList { get; }
        int CapacityUserNum { get; }
        long ContinuousWinCount { get; }
        BattleScheduleTerm CurrentScheduleTerm { get; }
        int CurrentUserNum { get; }
        bool ExistsPassword { get; }
        bool IsBonus { get; }
        bool IsJoined { get; }
        int NeedUserNum { get; }
        string Password { get; }
        long Point { get; }
        IUser Promoter { get; }
        string Tag { get; }
        List<ITicker> TickerList { get; }
        List<ICustomBattleRanking> TopRanking { get; }
    }
}
