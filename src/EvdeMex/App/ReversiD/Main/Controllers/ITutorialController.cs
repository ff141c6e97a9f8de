using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// One step of the tutorial: shown, hidden and destroyed by whoever runs the tutorial, and
	/// reporting its end through the completion callback it was created with.
	/// </summary>
	public interface ITutorialController
	{
		void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null);

		void Disappear(bool animated);

		void Destroy();
	}
}
