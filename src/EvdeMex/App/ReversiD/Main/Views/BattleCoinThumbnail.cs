/*
 * A thumbnail that shows a battle coin amount. The constructor attaches the BattleCoinThumbnail
 * movie clip from the main assets, and Update passes the amount on to UpdateAmount with true.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class BattleCoinThumbnail : Views.Thumbnail
	{
		public BattleCoinThumbnail()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Update(long amount)
		{
			UpdateAmount(amount, true);
		}

		protected virtual void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BattleCoinThumbnail"));
		}
	}
}
