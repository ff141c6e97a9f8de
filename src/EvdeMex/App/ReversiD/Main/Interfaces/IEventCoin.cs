using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IEventCoin
    {
        string CoinName { get; }
        long EventCoin { get; }
        string EventCoinId { get; }
    }
}
