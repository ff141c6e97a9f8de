/*
 * A view with a checkable type, a checked state, and a Destroy call.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	// ICheckableView
	public interface ICheckableView
	{
		CheckableType Type { get; }
		bool Checked { get; }
		void Destroy();
	}
}
