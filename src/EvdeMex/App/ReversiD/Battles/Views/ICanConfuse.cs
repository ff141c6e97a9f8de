/*
 * Shows confusion as a coroutine and clears it at once.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface ICanConfuse
	{
		IEnumerator Confuse ();
		void ClearConfusion ();
	}
}
