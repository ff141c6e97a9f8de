namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    /// <summary>
    /// A pooled object that goes back to its first state before it is used again.
    /// </summary>
    public interface IResetable
    {
        void Reset();
    }
}
