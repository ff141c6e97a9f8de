using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Saves a formation deck into the deck storage and loads a stored deck back into a formation
	/// deck, with the alerts and the scene lock each step needs. The validator's stock deck status
	/// is kept up to date with every answer of the server.
	/// </summary>
	public class StockDeckDelegate
	{
		/// <summary>
		/// 倉庫の上限数
		/// </summary>
		public const int MAX_STOCK_COUNT = 100;

		/// <summary>
		/// Asks for a comment and saves the deck. When the storage is full of favourites nothing can
		/// be saved, and the player may go to the list instead (listCallback); when it is full
		/// otherwise, the oldest deck is overwritten after a confirmation.
		/// </summary>
		public void ShowDeckSaveAlert(DeckValidator deckValidator, ICardDeck cardDeck, Action listCallback)
		{
			StockDeckStatusModel status = deckValidator.StockDeckStatus;

			if (status != null && status.IsFullFavoriteStockDeck)
			{
				AlertsFactory.CreateStockDeckAllFavorite(CameraHelper.AlertLayer, (sender, index) =>
				{
					if (sender.IsSelectPositive && listCallback != null)
					{
						listCallback();
					}
				});
				return;
			}

			if (status != null && status.StockCount >= MAX_STOCK_COUNT)
			{
				AlertsFactory.CreateStockDeckMax(CameraHelper.AlertLayer, status.OldestDeckName, (sender, index) =>
				{
					if (sender.IsSelectPositive)
					{
						ShowInputCommentAlert(deckValidator, cardDeck);
					}
				});
				return;
			}

			ShowInputCommentAlert(deckValidator, cardDeck);
		}

		/// <summary>
		/// Loads the stored deck into the formation deck. The callback gets the new deck, already
		/// applied to the validator, or null when the load failed.
		/// </summary>
		public void LoadStockDeck(DeckValidator deckValidator, ICardDeck cardDeck, IStockDeck stockDeck, Action<CardDeckModel> loadedCallback)
		{
			MainScene.Instance.Lock(true);

			StockDeckLoadAPI api = new StockDeckLoadAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, loadedCardDeck) =>
			{
				MainScene.Instance.Unlock();
				deckValidator.ChangeCardDeck(loadedCardDeck);
				if (loadedCallback != null)
				{
					loadedCallback(loadedCardDeck);
				}
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
				{
					if (loadedCallback != null)
					{
						loadedCallback(null);
					}
				}, "關閉");
			});
			api.Send(deckValidator.CardBox, cardDeck, stockDeck);
		}

		private void ShowInputCommentAlert(DeckValidator deckValidator, ICardDeck cardDeck)
		{
			InputStockDeckCommentAlert alert = null;
			alert = AlertsFactory.CreateInputStockDeckComment(CameraHelper.AlertLayer, cardDeck.DeckName, (sender, index) =>
			{
				if (sender.IsSelectPositive)
				{
					SaveDeck(deckValidator, cardDeck, alert.Comment, alert.CheckedFavorite);
				}
			});
		}

		private void SaveDeck(DeckValidator deckValidator, ICardDeck cardDeck, string comment, bool isFavorite)
		{
			MainScene.Instance.Lock(true);

			StockDeckSaveAPI api = new StockDeckSaveAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, deckId, newStockDeckStatus) =>
			{
				MainScene.Instance.Unlock();
				deckValidator.StockDeckStatus = newStockDeckStatus;
				AlertsFactory.CreateStockDeckSaved(CameraHelper.AlertLayer);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			api.Send(cardDeck.Type, cardDeck.No, cardDeck.DeckName, comment, isFavorite);
		}
	}
}
