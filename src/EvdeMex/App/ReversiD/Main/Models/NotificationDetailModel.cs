/*
 * Collects one card's notification data from a single JSON node. This covers the status counts,
 * the card itself, the cards needed to evolve it and its current events. Each part is built by its
 * own model from that node or its children.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 通知可能カード詳細モデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class NotificationDetailModel : AppModel, INotificationDetail
	{
		public INotificationStatus Status { get; private set; }
		public INotificationCard Card { get; private set; }
		public List<IMetaCard> RequiredEvolutionCards { get; private set; }
		public List<INotificationEvent> Events { get; private set; }

		public NotificationDetailModel(JSONNode jsonNode)
		{
			this.Parse(jsonNode);
		}

		public void UpdateStatus(NotificationStatusModel status)
		{
			this.Status = status;
		}

		private void Parse(JSONNode node)
		{
			// Status and Card both read from the same top-level node, not from a child key.
			this.Status = new NotificationStatusModel(node);
			this.Card = new NotificationCardModel(node);

			// Both lists start empty, so callers get an empty list rather than null when a key is
			// absent.
			this.RequiredEvolutionCards = new List<IMetaCard>();
			if (node["require_evolution_card"] != null)
			{
				this.RequiredEvolutionCards = node["require_evolution_card"].Childs.Select(n => new ImmutableCardModel(n)).Cast<IMetaCard>().ToList();
			}

			this.Events = new List<INotificationEvent>();
			if (node["current_event"] != null)
			{
				this.Events = node["current_event"].Childs.Select(n => new NotificationEventModel(n)).Cast<INotificationEvent>().ToList();
			}
		}
	}
}
