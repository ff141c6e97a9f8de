/*
 * Plays the prevent, eternal prevent and unprevent coroutines, and locks or unlocks, with an icon
 * by default.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface ICanPrevent
	{
		IEnumerator EternalPrevent ();
		IEnumerator Prevent ();
		IEnumerator UnPrevent ();

		bool IsLock { get; }
		void Lock (bool useIcon=true);
		void UnLock ();
	}
}
