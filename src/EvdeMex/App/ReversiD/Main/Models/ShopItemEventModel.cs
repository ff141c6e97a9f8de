/*
 * Represents an event shop item that unlocks a battle for a fixed number of minutes after
 * purchase. CloseTime starts from JSON, is moved to purchase time plus Duration on Purchased, and
 * is compared with the API clock to tell a running purchase from an expired or unbought event.
 */
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

using Parse = EvdeMex.App.ReversiD.Common.Models.AppModel;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopItemEventModel : AbstractShopItemModel, IShopItemEvent, ITribeFilterable
	{
		public ShopItemEventModel(JSONNode node)
		{
			Parse (node);
		}

		/** auto property定義済み */
		/** 終了日 */
		public double CloseTime { get; protected set; }
		/** 開催中のバトルID */
		public string BattleId { get; private set; }
		/** 開催中のバトル名 */
		public string BattleName { get; private set; }
		/** 何分間開催するか */
		public int Duration { get; private set; }
		/** メインの報酬である種族たち */
		public TribeFilter[] MainRewardTribes { get; private set; }

		/**
		 * 購入時に表示するアラート文言
		 */
		public string TitleForAlert { get { return string.Format("{0} 開放時間{1}分", BattleName, Duration); } }
		
		// 継承と上書き
		public override ShopItemType GetItemType()
		{
			return ShopItemType.EVENT;
		}

		/** 購入済みにする。購入した時間から categorymaster(id:SHOP_CATEGORY_EVENT) の duration 分 開催することになってる */
		public override void Purchased()
		{
			base.Purchased();
			// 購入したときの時間をuserdata から持ってくるようにしておりますので、
			// 購入時にはまだ開催中になっているが、次返ってくるときには、開催時間外になってしまうことがあります。
			// 購入時の時間判定をするために、CloseTimeを使うのでここでは現在時刻＋開催時間(duration)として判定させる。
			CloseTime = APIClock.Instance.Now + (this.Duration * 60 * 1000);
		}

		/** 購入済み、かつ、開催中かどうか */
		public bool IsPurchasedAndValid()
		{
			// Without a purchase and with no close_time in JSON, CloseTime is -1, so this is
			// false.
			return CloseTime > APIClock.Instance.Now;
		}

		/** 購入してないし、放送をやめたか */
		public bool IsNotPurchasedAndOutOfSchedule()
		{
			return CloseTime < APIClock.Instance.Now && !Purchasable(APIClock.Instance.Now);
		}

		private void Parse(JSONNode node)
		{
			ParseShopItem(node);
			
			//>>INTERFACE.json > categoryごとのモデルへ変換
			CloseTime = AppModel.ParseJSONValue<double>(node, "close_time", -1d);
			BattleId = AppModel.ParseJSONValue<string>(node, "world_id", string.Empty);
			BattleName = AppModel.ParseJSONValue<string>(node, "world_name", string.Empty);
			Duration = AppModel.ParseJSONValue<int>(node, "duration", 0);
			// Each child of main_reward is mapped to a TribeFilter, keeping JSON order.
			MainRewardTribes = node["main_reward"].Childs.Select(tribe => CommonDefinition.GetTribeFilter(tribe)).ToArray();
		}

		/** shallow copy */
		public ShopItemEventModel Clone()
		{
			// The MainRewardTribes array is shared between original and copy.
			return this.MemberwiseClone() as ShopItemEventModel;
		}
	}
}
