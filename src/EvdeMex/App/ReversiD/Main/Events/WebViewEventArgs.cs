/*
 * Raised by WebViewController with true on Appear and false on Disappear; IsDisppear is the
 * negation of IsAppear.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Events
{
    public class WebViewEventArgs : EventArgs
    {

        public WebViewEventArgs(Boolean isAppear)
        {
            IsAppear = isAppear;
        }

        public Boolean IsAppear { get; private set; }
        public Boolean IsDisppear { get { return !IsAppear; } }

    }
}
