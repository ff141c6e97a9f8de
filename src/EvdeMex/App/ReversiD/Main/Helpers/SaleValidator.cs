/*
 * Decides whether cards may be chosen for sale and runs the confirmation dialogs before a sale.
 * GetDisableReason checks the blocking conditions in a fixed order.
 * ShowDisableSaleCheckAlertIfRequired shows the alert for a blocking reason, or else gathers soft
 * warnings into one confirmation. Every path reports to the caller through a bool callback that is
 * true only when the sale may go ahead. All alerts are placed on CameraHelper.AlertLayer.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Alerts;
using pumpkin.display;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
	public static class SaleValidator
	{
		public const int MAX_SALE_CARDS = 16;

		public static bool ContainARankNormalCards (List<ImmutableCardModel> cards)
		{
			// Rarity is compared as its integer value; 5 and above count as high rank here, and
			// reinforce-type cards are never counted.
			var aRank = 5;
			foreach (var c in cards)
			{
				var rank = (int) c.RarityType;
				if (rank >= aRank && c.CardType != StaticData.Instance.ReinforceCardType) return true;
			}

			return false;
		}

		/// <summary>
		/// A two-step confirmation. Declining the first alert reports false. Accepting it either
		/// reports true, or, for a high-rank normal card, opens a second alert whose answer is
		/// passed on.
		/// </summary>
		public static void ConfirmSaleCardAlert (ImmutableCardModel card, System.Action<bool> callback)
		{
			AlertsFactory.CreateSaleCardConfirm(CameraHelper.AlertLayer, card.Name_JP, card.SalePrice, card.SaleReverseCoin, (sender, index) =>
			{
				if (sender.IsSelectPositive)
				{
					if (ContainARankNormalCards(new List<ImmutableCardModel>() { card }))
					{
						AlertsFactory.CreateSaleOverARankNormalCard(CameraHelper.AlertLayer, (sender_2, index_2) =>
						{
							callback(sender_2.IsSelectPositive);
						});
					} else {
						callback(sender.IsSelectPositive);
					}
				} else {
					callback(false);
				}
			});
		}

		/// <summary>
		/// An empty list shows an alert and reports false. Otherwise one of two confirmations is
		/// chosen, depending on whether any high-rank normal card is included.
		/// </summary>
		public static void ConfirmSaleCardsAlert (List<ImmutableCardModel> list, System.Action<bool> callback)
		{
			if (list.Count == 0)
			{
				AlertsFactory.CreateCantSaleForEmpty(CameraHelper.AlertLayer, (alert, index) =>
				{
					callback(false);
				});
				return;
			}

			if (ContainARankNormalCards(list))
			{
				AlertsFactory.CreateIncludeARankNormalCardsSale(CameraHelper.AlertLayer, (sender, index) =>
				{
					callback(sender.IsSelectPositive);
				});
			}
			else
			{
				AlertsFactory.CreateSaleCard(CameraHelper.AlertLayer, (sender, index) =>
				{
					callback(sender.IsSelectPositive);
				});
			}
		}

		/// <summary>
		/// The order decides which reason wins: protected, deck, leader, favorite, then the count
		/// cap. The cap tests the selection before the target is added, so with 16 cards already
		/// chosen the 17th gets MAX_SELECTED.
		/// </summary>
		public static CardDisableReason GetDisableReason(ImmutableCardModel targetCard, List<ImmutableCardModel> selectedSaleCards, DeckValidator deckValidator)
		{
			if (targetCard.IsProtect)
			{
				return CardDisableReason.PROTECTED;
			}
			// Copied so the caller's selection is not changed by the deck test.
			var newCandidates = new List<ImmutableCardModel>(selectedSaleCards);
			newCandidates.Add(targetCard);
			if (!deckValidator.IsCreatableNormalDeck(newCandidates))
			{
				return CardDisableReason.DECK;
			}
			if (deckValidator.IsUsingLeaderCard(targetCard))
			{
				return CardDisableReason.LEADER;
			}
			if (UserManager.Instance.User.Favorite.IsExist(targetCard))
			{
				return CardDisableReason.FAVORITE;
			}
			if (selectedSaleCards.Count >= MAX_SALE_CARDS)
			{
				return CardDisableReason.MAX_SELECTED;
			}

			return CardDisableReason.OK;
		}

		public static void ShowDisableSaleCheckAlertIfRequired(
			DisplayObjectContainer container_mc,
			ImmutableCardModel targetCard,
			List<ImmutableCardModel> selectedSaleCards,
			DeckValidator deckValidator,
			bool useConfirm,
			System.Action<bool> callback
		)
		{
			var reason = GetDisableReason(targetCard, selectedSaleCards, deckValidator);
			if (reason != CardDisableReason.OK)
			{
				ShowDisableReasonAlert(CameraHelper.AlertLayer,reason, targetCard, deckValidator, (alert, index) =>{
					callback(false);
				});
				return;
			}

			// Without confirmation, the soft warnings below are skipped entirely.
			if (!useConfirm)
			{
				callback(true);
				return;
			}

			// Each warning that applies is appended as its own line; an empty result means there
			// is nothing to confirm.
			var warining = string.Empty;
			if (targetCard.IsBusy)
			{
				warining += string.Format("{0}正在使用中。\n", deckValidator.GetUsingDeckName(targetCard));
			}
			if (UserManager.Instance.User.Helper.IsExist(targetCard))
			{
				warining += "現在指定為協力者中。\n";
			}
			if (targetCard.HPPlus > 0 || targetCard.AttackPlus > 0)
			{
				warining += "這個角色現在有追加的＋值。\n";
			}

			if (string.IsNullOrEmpty(warining))
			{
				callback(true);
				return;
			}

			AlertsFactory.CreateSaleCardStateCheck(CameraHelper.AlertLayer, warining, (a, i) =>{
				callback(a.IsSelectPositive);
			});
		}

		/// <summary>
		/// For OK and any reason without a case, no alert is created and closeCallback is not
		/// invoked.
		/// </summary>
		private static void ShowDisableReasonAlert(
			DisplayObjectContainer container_mc,
			CardDisableReason reason,
			ImmutableCardModel targetCard,
			DeckValidator deckValidator,
			System.Action<IAlert, int> closeCallback
		)
		{
			if (reason == CardDisableReason.OK)
			{
				return;
			}

			switch (reason)
			{
				case CardDisableReason.MAX_SELECTED:
					AlertsFactory.CreateCantSaleForTooMany(
						container_mc, 
						MAX_SALE_CARDS,
						closeCallback
					);
					break;
				case CardDisableReason.LEADER:
					AlertsFactory.CreateCantSaleForUsingLeaderCard(
						container_mc,
						deckValidator.GetUsingDeckNameAsLeader(targetCard),
						closeCallback
					);
					break;
				case CardDisableReason.FAVORITE:
					AlertsFactory.CreateCantSaleForFavoriteCard(
						container_mc,
						closeCallback
					);
					break;
				case CardDisableReason.DECK:
					AlertsFactory.CreateCantSaleForCreateDeck(
						container_mc,
						closeCallback
					);
					break;
				case CardDisableReason.PROTECTED:
					AlertsFactory.CreateCantSaleForProtect(
						container_mc,
						closeCallback
					);
					break;
				default:
					break;
			}
		}
	}
}
