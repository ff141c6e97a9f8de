namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    /// <summary>
    /// A square of the board by its column and row.
    /// </summary>
    public interface ILocation
    {
        int Col { get; }
        int Row { get; }
    }
}
