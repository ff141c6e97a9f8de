/*
 * Holds the gacha lineup parsed from a list response, together with its sale list, status, VC item
 * list and event coins. It answers questions over that lineup, such as which countdown or miracle
 * gachas are present and whether any ends soon. Parsing creates each entry through the virtual
 * CreateGacha, so a subclass can choose the gacha model type. Entries with an old Lilia id are
 * dropped while parsing.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableGachaListModel : AppModel, IEnumerable
	{
		private List<ImmutableGachaModel> mGachas;
		private EventCoinListModel mEventCoinList;

		public ImmutableGachaListModel(JSONNode node)
		{
			mGachas = new List<ImmutableGachaModel>();
			// A null node gives an empty list with a default StatusModel; PurchaseSaleList,
			// VCItemList and the event coin list then stay null.
			if (null == node) {
				Status = new StatusModel();
				return;
			}
			Parse(node);
		}

		public static MutableGachaListModel CreateFirstPlayGachaList()
		{
			// Built from a null node, so the list holds only the first-play gacha.
			var list = new MutableGachaListModel(null);
			var firstGacha = ImmutableGachaModel.CreateFirstPlayGacha();
			list.mGachas.Add(firstGacha);
			return list;
		}

		public bool IsEmpty {
			get { return mGachas.Count == 0; }
		}

		public ImmutablePurchaseSaleListModel PurchaseSaleList { get; protected set; }

		public ImmutableGachaModel this[int index] {
			get { return mGachas[index]; }
		}

		public IStatus Status { get; protected set; }

		public ImmutableVCItemListModel VCItemList { get; protected set; }

		public EventCoinModel GetCurrentEventCoin(double now)
		{
			// Null when the list was built without a node.
			if (mEventCoinList == null)
				return null;
			return mEventCoinList.GetCurrentEventCoin(now);
		}

		public bool IsExistLiliaGacha()
		{
			foreach (var gacha in mGachas) {
				if (gacha.IsLiliaGacha) {
					return true;
				}
			}
			return false;
		}

		public List<ImmutableGachaModel> GetCountdownGachas()
		{
			// FindAll returns an empty list, never null, when nothing matches.
			var gachas = mGachas.FindAll(gacha => StaticData.Instance.CountdownGachaIds.Contains(gacha.Id));
			return gachas;
		}

		public List<ImmutableGachaModel> GetMiracleGachas()
		{
			var gachas = mGachas.FindAll(gacha => StaticData.Instance.MiracleGachaIds.Contains(gacha.Id));
			// Every configured miracle id must be found; with three ids configured and two found,
			// the result is null.
			if (gachas.Count == StaticData.Instance.MiracleGachaIds.Count) {
				return gachas;
			} else {
				// ミラクルガチャの数が足りない場合は空ガチャとして表示されるため、この場合はnullを返す
				return null;
			}
		}

		/// <summary>
		/// Each gacha applies its own IsSoonEnd test with this window, five minutes by default.
		/// </summary>
		public bool IsExistSoonEndGacha(int minutes = 5)
		{
			foreach (var gacha in mGachas) {
				if (gacha.IsSoonEnd(minutes)) {
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableGachaModel>(mGachas);
		}

		protected virtual ImmutableGachaModel CreateGacha(JSONNode node)
		{
			return new ImmutableGachaModel(node);
		}

		private void Parse(JSONNode node)
		{
			// The gacha key is read without a presence check, so Parse expects it in every
			// non-null node.
			var gacha_array = node["gacha"].AsArray;
			foreach (JSONNode gacha_node in gacha_array) {
				var gacha = CreateGacha(gacha_node);

				if (ImmutableGachaModel.OLD_LILIA_GACHA_IDS.Contains(gacha.Id)) {
					continue;
				}

				mGachas.Add(gacha);
			}

			PurchaseSaleList = new ImmutablePurchaseSaleListModel(node);
			Status = new StatusModel("gacha_status", "gacha_status_message", node);
			VCItemList = new ImmutableVCItemListModel(node);
			mEventCoinList = new EventCoinListModel(node["event_coin"]);
		}
	}
}
