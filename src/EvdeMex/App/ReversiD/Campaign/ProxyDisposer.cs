namespace EvdeMex.App.ReversiD.Campaign
{
    /// <summary>
    /// デストラクタクラス
    /// </summary>
    public class ProxyDisposer
    {
        /// <summary>Dispose this instance.</summary>
        public static void Dispose(IProxy proxy)
        {
            // Passes the call straight to the proxy's own Dispose. A null proxy throws.
            proxy.Dispose();
        }
    }
}
