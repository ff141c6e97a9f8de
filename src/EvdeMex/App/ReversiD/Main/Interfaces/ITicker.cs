/*
 * One ticker entry: its text and its TickerType.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ITicker
    {
        string Text { get; }
        TickerType Type { get; }
    }
}
