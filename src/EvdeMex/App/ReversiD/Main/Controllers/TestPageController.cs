/*
 * Test paging controller that passes 3 and 1 to its base and reports 5 horizontal pages. On Appear
 * it adds its children and places a single white rectangle clip at 30, 50 as page content.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;

using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;


namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// This class is TEST Page Controller.
	/// </summary>
	public class TestPageController : PageViewController
	{
		public TestPageController(pumpkin.display.DisplayObjectContainer container) : base(container, 3, 1)
		{
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			// APPEAR

			AddChildren();

			// Cell

			pumpkin.display.MovieClip cellClip = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
			cellClip.width = UNLOCK_DELAY_TIME; //ダミー値
			cellClip.height = UNLOCK_DELAY_TIME; //ダミー値
			cellClip.x = 30f;
			cellClip.y = 50f;
			AddPageContent(cellClip);
		}

		protected override int GetTotalHorizontalPages()
		{
			// Overrides the base page count, so this reports 5 while the constructor hands the
			// base 3.
			return 5;
		}
	}
}
