/*
 * Event data on live-server state: a maintenance flag and a server address string that carries
 * meaning only when maintenance is false.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class LiveStatusEventArgs : EventArgs
    {

        /// <param name="maintenance">サーバメンテナンス中か?</param>
        /// <param name="liveServer">サーバのIPアドレス (maintenance==false の場合に意味を持つ) .</param>
        public LiveStatusEventArgs(Boolean maintenance, String liveServer)
        {
            IsLiveMaintenance = maintenance;
            LiveServer = liveServer;
        }

        /// <summary>
        /// サーバメンテナンス中か?
        /// </summary>
        public Boolean IsLiveMaintenance { get; private set; }

        /// <summary>
        ///  IPアドレス (isLiveMaintenance == false の場合に意味を持つ)
        /// </summary>
        public String LiveServer { get; private set; }

        // --

        public override string ToString()
        {
            // Only the maintenance flag is printed; LiveServer is left out of the text.
            return string.Format("[LiveStatusEventArgs: IsLiveMaintenance={0}]", IsLiveMaintenance);
        }




    }
}
