/*
 * An event currency: its id and name, an amount as a long, and a ToTime.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IEventCoin
    {
        string CoinName { get; }
        long EventCoin { get; }
        string EventCoinId { get; }
        double ToTime { get; }
    }
}
