/*
 * Plays a curse effect from a damage and an amount, and exposes the curse display.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface ICanCursed
	{
		IEnumerator Curse (int curseDamage, int curseAmount);
		CurseDisplay CurseDisplay { get; }
	}
}
