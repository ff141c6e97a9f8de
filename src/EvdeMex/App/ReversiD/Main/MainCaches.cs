/*
 * Static entry points for saving and clearing cached data. ClearAll first resets the user caches
 * (the API table and card box state), then the view caches: card details, thumbnails, images,
 * battle textures and skill names.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main
{
	public class MainCaches
	{
		public MainCaches ()
		{
		}

		public static void SaveUserCache()
		{
			APICardCache.Save (true);
		}

		public static void ClearAll()
		{
			ResetUserCache ();
			ResetViewCache ();
		}

		public static void ResetUserCache()
		{
			APICacheTable.UnsetAll ();
			CardBoxStateCache.UnsetAll ();
		}

		public static void ResetViewCache()
		{
			CardDetailViewController.ClearCache ();
			CardThumbnail.ClearCache ();
			// The image store is skipped when no instance exists.
			if (Services.ImageStore.Instance != null) Services.ImageStore.Instance.ClearAll ();
			BattleTopBackgroundView.ClearLoadedTextures ();
			BattleTopBannerView.ClearLoadedTextures ();
			Battles.Presentations.SkillDisplayPresentation.UnloadAllSkillNames ();
		}
	}
}
