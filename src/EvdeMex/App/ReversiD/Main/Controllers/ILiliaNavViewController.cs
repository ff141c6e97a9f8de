using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// A panel of Lilia's navigation: shown over the current screen, closed by its own buttons or
	/// the back key, and destroyed by whoever created it.
	/// </summary>
	public interface ILiliaNavViewController
	{
		void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null);

		void Disappear(bool animated);

		void Destroy();
	}
}
