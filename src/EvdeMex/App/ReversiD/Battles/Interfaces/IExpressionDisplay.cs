/*
 * Describes an expression display with a numeric Value, animated by the Increment or Multiple
 * coroutines.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IExpressionDisplay
	{
		float Value { get; }

		IEnumerator Increment(bool initialVisible = true);
		IEnumerator Multiple(float dest = 1f, bool initialVisible = true);
	}
}
