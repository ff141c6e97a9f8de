/*
 * Names the three phases of a drag in order: Begin, Drag and End.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum DragState
	{
		Begin,
		Drag,
		End
	}
}
