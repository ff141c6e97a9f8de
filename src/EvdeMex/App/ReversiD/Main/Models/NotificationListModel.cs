/*
 * Keeps the notifiable cards from a JSON array in a dictionary keyed by card ID, together with the
 * shared notification status. This lets single cards be looked up or swapped after a notification
 * change.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 正常なカード一覧モデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class NotificationListModel : AppModel, INotificationList
	{
		private Dictionary<string, NotificationCardModel> mNotifiableCards;

		public INotificationStatus Status { get; private set; }

		public NotificationListModel(JSONNode jsonNode)
		{
			this.Parse(jsonNode);
		}

		/// <summary>
		/// 特定の通知カードを取得する
		/// </summary>
		/// <param name="cardId">カードID</param>
		/// <returns>通知カード</returns>
		public INotificationCard GetNotificationCardAt(string cardId)
		{
			// An unknown ID returns null; a null ID makes ContainsKey throw ArgumentNullException.
			if (this.mNotifiableCards.ContainsKey(cardId))
			{
				return this.mNotifiableCards[cardId];
			}

			return null;
		}

		/// <summary>
		/// カード情報の一覧を取得する
		/// </summary>
		/// <returns>カード一覧</returns>
		public List<ImmutableCardModel> GetCardList()
		{
			// The order follows dictionary enumeration, which is not defined by card ID.
			return this.mNotifiableCards.Values.Cast<ImmutableCardModel>().ToList();
		}

		/// <summary>
		/// 通知設定情報を置換する
		/// </summary>
		/// <param name="newCard">通知設定情報</param>
		public void ReplaceNotificationCard(NotificationCardModel newCard)
		{
			if (newCard == null)
			{
				return;
			}

			// Only IDs already in the dictionary are replaced; a card with a new ID is ignored,
			// not added.
			if (this.mNotifiableCards.ContainsKey(newCard.Id))
			{
				this.mNotifiableCards[newCard.Id] = newCard;
			}
		}

		public void UpdateStatus(NotificationStatusModel status)
		{
			this.Status = status;
		}

		private void Parse(JSONNode node)
		{
			this.Status = new NotificationStatusModel(node);

			this.mNotifiableCards = new Dictionary<string, NotificationCardModel>();
			if (node["notification_card"] != null)
			{
				foreach (JSONNode childNode in node["notification_card"].AsArray)
				{
					NotificationCardModel notificationCard = new NotificationCardModel(childNode);
					// Indexer assignment means a repeated ID keeps the last card in the array
					// instead of throwing.
					this.mNotifiableCards[notificationCard.Id] = notificationCard;
				}
			}
		}
	}
}
