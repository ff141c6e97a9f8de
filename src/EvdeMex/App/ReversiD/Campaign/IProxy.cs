namespace EvdeMex.App.ReversiD.Campaign
{
    /// <summary>
    /// Data held for a while and let go through ProxyDisposer.
    /// </summary>
    public interface IProxy
    {
        void Dispose();
    }
}
