/*
 * Carries the clock's current time to tick handlers; SetNow lets one instance be reused.
 */
using UnityEngine;
using System;

public class APIClockEventArgs : EventArgs
{
	public APIClockEventArgs(double now)
	{
		Now = now;
	}

	public void SetNow(double now)
	{
		Now = now;
	}

	/// <summary>
	/// 現在時刻
	/// </summary>
	public double Now { get; private set; }
}
