using System;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Events
{
    /// <summary>
    /// Sent when the session changes, with a flag saying whether the live server changed too.
    /// </summary>
    public class SessionUpdateEventArgs : EventArgs
    {

        public SessionUpdateEventArgs(ImmutableSessionModel newSession, Boolean isNewLiveServer)
        {
            Session = newSession;
            IsNewLiveServer = isNewLiveServer;
        }

        /// <summary>
        /// 更新された Session 情報.
        /// </summary>
        public ImmutableSessionModel Session { get; private set; }

        /// <summary>
        /// Live (本番実行環境) の IP アドレスが変更されたか?
        /// </summary>
        public Boolean IsNewLiveServer { get; private set; }


    }
}
