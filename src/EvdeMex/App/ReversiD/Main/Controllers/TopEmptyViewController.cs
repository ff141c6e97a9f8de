using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// A blank root screen for a navigation stack whose real screens are all pushed on top of it,
	/// so that popping the last of them leaves nothing on show.
	/// </summary>
	public class TopEmptyViewController : AppViewController
	{
		public TopEmptyViewController(DisplayObjectContainer container) : base(container)
		{
		}
	}
}
