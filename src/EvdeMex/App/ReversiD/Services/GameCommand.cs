/*
 * Tracks one command sent to the play server until its reply arrives or its Expire time passes,
 * whichever comes first. Expire is compared with DateTime.Now.Ticks, so it is a local time in
 * 100-nanosecond ticks; for example, Now.Ticks + 50,000,000 gives five seconds. The expiry check
 * runs as a coroutine only when a timeout callback is given; without one, the command never
 * expires on its own. Exec and the expiry routine each clear the other's callback, so at most one
 * of the two is called, and only once.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Services
{
    /// <summary>
    /// プレイサーバーへ送信される（現在のゲーム状況における）オブジェクトのコマンド。
    /// </summary>
    public class GameCommand
    {
        private Action<JSONNode> callback_success;
        private Action callback_timeout;
        private readonly PvPConnection _con;
        private Routine2 myTask;

        public GameCommand(CommandType cmd, Action<JSONNode> callback, long expire, Action timeoutCallback, PvPConnection con)
        {
            Command = cmd;
            Expire = expire;
            IsValid = true;
            callback_success = callback;
            callback_timeout = timeoutCallback;
            _con = con;

            if (callback_timeout != null)
            {
                myTask = Routine2.FromEnumerator(CheckExpired());
                UnityUtils.StartCoroutine(myTask);
            }
        }

        public CommandType Command { get; private set; }

        public long Expire { get; private set; }

        public bool IsValid { get; private set; }

        public bool IsExeced { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0}] expire {1}", this.Command, new DateTime(this.Expire));
        }

        public void Exec(JSONNode message)
        {
            IsValid = false;
            IsExeced = true;
            callback_timeout = null;
            if (callback_success == null) return;
            callback_success(message);
            callback_success = null;
            callback_timeout = null;
        }

        /// <summary>
        /// Stops the expiry routine, so a command dropped before its reply reports no timeout.
        /// </summary>
        public void Destroy()
        {
            if (this.myTask != null )
            {
                this.myTask.Stop();
            }
        }

        private IEnumerator CheckExpired()
        {
            while (DateTime.Now.Ticks < Expire && !IsExeced) yield return null;
            if (IsExeced) yield break;
            _con.AddOutputHistory(string.Empty, string.Format("{0}の受付が時間切れ", this.Command));

            IsValid = false;
            // Dropping the success callback means a late Exec marks the command executed but calls
            // nothing.
            callback_success = null;

            if (callback_timeout == null) yield break;
            callback_timeout();
            callback_timeout = null;
        }
    }
}
