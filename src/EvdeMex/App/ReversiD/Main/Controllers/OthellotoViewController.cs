/*
 * Runs an Othelloto gacha spin: it always requests one draw, switches to its own track, and sends
 * the chosen gacha together with the season from the top screen.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class OthellotoViewController : AbstractGachaViewController
	{
		private string mSeason;

		public OthellotoViewController(DisplayObjectContainer container, ImmutableGachaModel gacha, string season, Action<APIError> errorCallback) : base(container, gacha, 1, errorCallback)
		{
			Content = Content.OTHELLOTO;
			mSeason = season;
			AudioUtils.PlayBGM("mus013");
		}

		protected override void RetrieveGacha()
		{
			MainScene.Instance.Lock(true);
			OthellotoSpinAPI api = new OthellotoSpinAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, ImmutableGachaResultModel result) => {
					OnGachaSuccess(result);
				}, 
				(AppAPI sender, APIError apiError) => {
					// Only the failure path unlocks the scene here, before handing the error to
					// the base class.
					MainScene.Instance.Unlock();
					OnGachaFailure(apiError);
				}
			);
			api.Send(mGacha, mSeason);
		}
	}
}
