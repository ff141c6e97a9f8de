/*
 * Event data that records whether an alert is appearing or disappearing.
 */
using System;

public class AlertEventArgs : EventArgs
{
    public AlertEventArgs(bool isAppear)
    {
        IsAppear = isAppear;
    }

    public bool IsAppear { get; private set; }

    /// <summary>
    /// Always the opposite of IsAppear, so exactly one of the two is true.
    /// </summary>
    public bool IsDisppear { get { return !IsAppear; } }
}
