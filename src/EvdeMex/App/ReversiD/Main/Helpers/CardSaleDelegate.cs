/*
 * Sells cards through a server call, optionally after a confirmation alert. The confirm variants
 * show a SaleValidator alert and, only when the answer is positive, pass the cards to SaleCards.
 * SaleCard wraps one card in a one-element list. SaleCards locks the main scene before sending and
 * unlocks it in both the success and error handlers. On success it merges the rewards into the
 * user data and shows a completion alert; on failure it shows an error alert.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using System;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
	public class CardSaleDelegate
	{
		public void ComfirmSaleCard(ImmutableCardModel card, Action<ImmutableDistRewardsModel> successCallback = null, Action successCloseCallback = null, Action<APIError> errorCallback = null)
		{
			SaleValidator.ConfirmSaleCardAlert(card, delegate(bool positive)
			{
				if (positive)
				{
					List<ImmutableCardModel> list = new List<ImmutableCardModel>();
					list.Add(card);
					SaleCards(list, successCallback, successCloseCallback, errorCallback);
				}
			});
		}

		public void ComfirmSaleCards(List<ImmutableCardModel> list, Action<ImmutableDistRewardsModel> successCallback = null, Action successCloseCallback = null, Action<APIError> errorCallback = null)
		{
			SaleValidator.ConfirmSaleCardsAlert(list, delegate(bool positive)
			{
				if (positive)
				{
					SaleCards(list, successCallback, successCloseCallback, errorCallback);
				}
			});
		}

		public void SaleCard(ImmutableCardModel card, Action<ImmutableDistRewardsModel> successCallback = null, Action successCloseCallback = null, Action<APIError> errorCallback = null)
		{
			List<ImmutableCardModel> list = new List<ImmutableCardModel>();
			list.Add(card);
			SaleCards(list, successCallback, successCloseCallback, errorCallback);
		}

		public void SaleCards(List<ImmutableCardModel> saleList, Action<ImmutableDistRewardsModel> successCallback = null, Action successCloseCallback = null, Action<APIError> errorCallback = null)
		{
			// The count is captured before sending so that the completion alert can report how
			// many cards were sold.
			int cardsCount = saleList.Count;
			CardBoxSaleAPI cardBoxSaleAPI = new CardBoxSaleAPI(UserManager.Instance.Session);
			cardBoxSaleAPI.RegisterCallback(delegate(AppAPI sender, ImmutableDistRewardsModel result)
			{
				MainScene.Instance.Unlock();
				AudioManager.PlayAudioEvent("sfx_sys009");
				UserManager.Instance.MergeDistRewards(result, true);
				// A missing Gold entry counts as zero. For example, Before 100 and After 350 give
				// a gain of 250.
				long num = (result.Gold == null) ? 0 : (result.Gold.After - result.Gold.Before);
				long num2 = (result.ReverseCoin == null) ? 0 : (result.ReverseCoin.After - result.ReverseCoin.Before);
				if (successCallback != null)
				{
					// The success callback runs before the completion alert is shown, and
					// successCloseCallback runs only once that alert is closed.
					successCallback(result);
				}
				AlertsFactory.CreateSaleCardCompleted(CameraHelper.AlertLayer, cardsCount, num, num2, delegate
				{
					if (successCloseCallback != null)
					{
						successCloseCallback();
					}
				});
			}, delegate(AppAPI sender, APIError apiError)
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate
				{
					if (errorCallback != null)
					{
						// The error callback runs when the error alert is closed, not when the
						// error arrives.
						errorCallback(apiError);
					}
				}, "關閉");
			});
			// Both handlers are registered and the scene is locked before the request goes out, so
			// every response finds the scene locked and unlocks it.
			MainScene.Instance.Lock(true);
			cardBoxSaleAPI.Send(saleList);
		}
	}
}
