using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// One step of a sequence of screens run one after another (Routine2.Serial).
	/// </summary>
	public interface ITask
	{
		IEnumerator Execute();
	}
}
