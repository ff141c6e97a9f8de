/*
 * Reverse-coin card shop. It keeps the base TargetShopType of REVERSE_COIN, starts the shared
 * appear task on each Appear, and fetches its cards from the reverse coin shop card list API.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ReverseCoinShopCardViewController : AbstractShopCardViewController
	{
		public ReverseCoinShopCardViewController(DisplayObjectContainer container) : base(container) {
			Content = Content.SHOP_REVERSE_COIN_CARD;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// Started after base Appear, so the coin display is on the bar before loading.
			StartAppearTask();
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		protected override IEnumerator RetrieveCards()
		{
			// Yields once per frame until the success callback clears the flag and stores the list
			// for the next appear step.
			var retrieving = true;
			var api = new ReverseCoinShopCardListAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, list) => {
				retrieving = false;
				mAllList = list;
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
				}, "關閉");
			});
			api.Send();
			while (retrieving) {
				yield return null;
			}
		}
	}
}
