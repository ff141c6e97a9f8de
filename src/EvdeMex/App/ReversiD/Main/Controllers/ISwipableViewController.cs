using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// A top screen that a horizontal swipe replaces with its neighbour; SwipeNavigationDelegate
	/// drags its view with the finger and asks it for the next screen.
	/// </summary>
	public interface ISwipableViewController
	{
		AppDisplayObjectContainer View { get; }

		bool GetSwipeEnabled();

		void LockViews(bool locked);

		AppViewController CreateNextSwipeViewController();

		/// <summary>
		/// The swipe directions this screen answers, as flags.
		/// </summary>
		GestureType GetUsableGestureType();
	}
}
