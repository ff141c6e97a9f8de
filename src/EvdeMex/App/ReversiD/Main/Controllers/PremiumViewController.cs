/*
 * Runs a premium gacha spin for a caller-chosen number of draws. It hides the navigation bar while
 * the first-play gacha is still required. It sends the gacha and draw count through GachaVCAPI and
 * hands success or failure to the base class.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PremiumViewController : AbstractGachaViewController
	{
		public PremiumViewController(DisplayObjectContainer container, ImmutableGachaModel gacha, int times, Action<APIError> errorCallback) : base(container, gacha, times, errorCallback)
		{
			Content = Content.GACHA_PREMIUM;
		}

		public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// Checked after base.Appear, so the hidden bar overrides whatever the base class set.
			if (FirstPlayHelper.RequiredFirstGacha)
			{
				NavigationController.NavigationBar.Hidden = true;
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void RetrieveGacha()
		{
			MainScene.Instance.Lock(true);
			GachaVCAPI api = new GachaVCAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, ImmutableGachaResultModel result) => {
					OnGachaSuccess(result);
				}, 
				(AppAPI sender, APIError apiError) => {
					// The scene locked in RetrieveGacha is unlocked here only on failure.
					MainScene.Instance.Unlock();
					OnGachaFailure(apiError);
				}
			);
			// mTimes is the count given to the constructor, for example 10 for a ten-draw spin.
			api.Send(mGacha, mTimes);
		}
	}
}
