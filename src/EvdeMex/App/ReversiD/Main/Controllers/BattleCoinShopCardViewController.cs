/*
 * Battle-coin card shop. It fixes the content and shop type, starts the shared appear task on each
 * Appear, and fetches its cards from the battle coin shop card list API.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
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
	public class BattleCoinShopCardViewController : AbstractShopCardViewController
	{
		public BattleCoinShopCardViewController(DisplayObjectContainer container) : base(container) {
			Content = Content.SHOP_BATTLE_COIN_CARD;
		}
		
		public override ShopType TargetShopType {
			get { return ShopType.BATTLE_COIN; }
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// Called after base Appear, so the navigation bar item is in place before loading
			// begins.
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
			// Sends the request, then yields once per frame until the success callback clears the
			// flag and stores the list. The appear chain waits on this.
			var retrieving = true;
			var api = new BattleCoinShopCardListAPI(UserManager.Instance.Session);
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
