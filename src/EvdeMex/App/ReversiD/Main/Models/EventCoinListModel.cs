/*
 * Builds one EventCoinModel per element of a JSON array and answers which of them is running at a
 * given time.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class EventCoinListModel : Common.Models.AppModel
	{
		public EventCoinListModel(JSONNode node)
		{
			Parse(node);
		}

		// 日時が一致するキャンペーンを返す
		public EventCoinModel GetCurrentEventCoin(double now)
		{
			// Scans in master order, so the first in-session entry wins when periods overlap; null
			// if none matches or nothing was parsed.
			foreach(var eventCoin in mItems)
			{
				if(eventCoin.IsInSession(now))
				{
					return eventCoin;
				}
			}
			return null;
		}

		// マスターを解析する
		private void Parse(JSONNode node)
		{
			if(node == null) return;

			var items = node.AsArray;
			foreach(var item in items)
			{
				var eventCoin = new EventCoinModel(item);
				mItems.Add(eventCoin);
			}
		}

		private List<EventCoinModel> mItems = new List<EventCoinModel>();
	}
}
