/*
 * Models the top screen's data from one response: mission and gift box badges, tournament ticket
 * info, banners, messages, rewards granted on app open and two flags. ImmutableTopInfoModel parses
 * everything in its constructor and gets the mission and gift box objects from virtual factory
 * methods. MutableTopInfoModel overrides those factories to build mutable subclasses and hides the
 * base properties with typed getters, so the screen can change badges, NEW flags, BGM and campaign
 * flags, or clear rewards and messages after parsing.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableTopInfoModel : AppModel
	{
		private List<TopBannerModel> mBannerList;

		public ImmutableTopInfoModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// 現在のミッション情報
		/// </summary>
		public ImmutableTopMissionInfoModel MissionInfo { get; private set; }

		/// <summary>
		/// ギフトボックス情報
		/// </summary>
		public ImmutableTopGiftBoxInfoModel GiftBoxInfo { get; private set; }

		/// <summary>
		/// オセロトーナメント情報
		/// </summary>
		public IOthellotoTicketInfo OthellotoTicketInfo { get; private set; }

		/// <summary>
		/// 軽微なイベントのリスト
		/// 毎回取得、更新される。
		/// </summary>
		public ResultMessageListModel ResultMessageList { get; protected set; }

		/// <summary>
		/// アプリ開いたときに付与されるイベントボーナスの内容
		/// 付与されていない場合は null または、空のリスト
		/// </summary>
		public ImmutableDistRewardsModel DistRewards { get; protected set; }

		/// <summary>
		/// カップ戦表示中 BGM フラグ
		/// </summary>
		public bool CupBgm { get; protected set; }

		/// <summary>
		/// オセロキャンペーン中フラグ
		/// </summary>
		public bool ExistsPvPCampaign { get; protected set; }

		/// <summary>
		/// バナー情報取得
		/// </summary>
		/// <returns>
		/// 指定した目標時刻で表示する、公開されているバナーのリスト。
		/// </returns>
		public List<ITopBanner> GetBannerList(double target)
		{
			// Filtering runs on every call, so the same model yields different banners as target
			// moves; order follows the "bannerlist" array.
			var list =
				from banner in mBannerList
				where banner.IsInSession(target)
				select banner
			;
			// Cast only retypes each TopBannerModel, and ToList builds a new list each call, so
			// changing the result leaves mBannerList as it was.
			return list.Cast<ITopBanner>().ToList();
		}

		protected virtual ImmutableTopMissionInfoModel CreateTopMission(JSONNode node)
		{
			return new ImmutableTopMissionInfoModel(node);
		}

		protected virtual ImmutableTopGiftBoxInfoModel CreateTopGiftBox(JSONNode node)
		{
			return new ImmutableTopGiftBoxInfoModel(node);
		}

		protected virtual IOthellotoTicketInfo CreateOthellotoTicket(JSONNode node)
		{
			// 基本的にはImmutableなモデルではなく、Mutableなモデルを作る
			return null;
		}

		/// <summary>
		/// Runs from the constructor, so CreateTopMission and CreateTopGiftBox dispatch to a
		/// subclass override before that subclass's own constructor body has run.
		/// </summary>
		private void Parse(JSONNode node)
		{
			// ミッション情報
			MissionInfo = CreateTopMission(node["mission"]);
			// ギフトボックス情報
			GiftBoxInfo = CreateTopGiftBox(node["gift_box"]);

			// オセロトーナメント
			if (ValidateJSONValue(node, "othelloto"))
			{
				// Left null when "othelloto" is missing.
				OthellotoTicketInfo = new OthellotoTicketInfoModel(node["othelloto"]);
			}

			// バナー情報
			mBannerList = new List<TopBannerModel>();
			var bannerListNode = node["bannerlist"];
			// A missing "bannerlist" leaves the list empty, so GetBannerList never meets a null
			// list.
			if (bannerListNode != null)
			{
				for (int i = 0, size = bannerListNode.Count; i < size; i++)
				{
					var bannerNode = bannerListNode[i];
					var banner = new TopBannerModel(bannerNode);
					mBannerList.Add(banner);
				}
			}

			ResultMessageList = new ResultMessageListModel(node);
			// Rewards and messages are always created here; only the Clear methods of
			// MutableTopInfoModel set them to null.
			DistRewards = new ImmutableDistRewardsModel(node);
			CupBgm = ParseJSONValue(node, "cup_bgm", false);
			ExistsPvPCampaign = ParseJSONValue(node, "exists_pvp_campaign", false);
		}
	}

	public class ImmutableTopMissionInfoModel : AppModel
	{
		public ImmutableTopMissionInfoModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// ミッションがNEW
		/// </summary>
		public bool IsNew { get; protected set; }

		/// <summary>
		///　全てのミッションがクリア済みになっているので、もう挑戦ができません。
		/// 挑戦が可能なミッションがゼロの場合か、事務局貼付でミッションが進んだ場合に、trueとなる。
		/// </summary>
		public bool IsOpen { get; protected set; }

		/// <summary>
		/// 挑戦可能で未クリアのミッションが何件あるか。
		/// 画面起動時に、>0のときトップページに通知を表示する
		/// 　挑戦タブを開いたとき、--してトップページの通知も連動して変わる
		/// </summary>
		public int Badge { get; protected set; }

		public bool IsNotification { get; protected set; }

		private void Parse(JSONNode node)
		{
			// Flags arrive as integers and only 1 counts as true; 0, 2 or a missing key all give
			// false.
			IsNew = ParseJSONValue(node, "is_new", 0) == 1;
			IsOpen = ParseJSONValue(node, "is_open", 0) == 1;
			Badge = ParseJSONValue(node, "badge", 0);
			IsNotification = ParseJSONValue(node, "is_notification", 0) == 1;
		}
	}

	public class ImmutableTopGiftBoxInfoModel : AppModel
	{
		public ImmutableTopGiftBoxInfoModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// プレゼントボックスがNEW 
		/// </summary>		
		public bool IsNew { get; protected set; }

		/// <summary>
		/// プレゼントの件数。
		/// 画面起動時に、>0のときトップページに通知を表示する
		/// プレゼント[？件]の表示
		/// </summary>		
		public int Badge { get; protected set; }

		/// <summary>
		/// プレゼントの賞味期限が一番近いものの有効期限を返す。プレゼントがない際は-1を返す
		/// </summary>
		public double ClosestExpireTime { get; protected set; }

		private void Parse(JSONNode node)
		{
			IsNew = ParseJSONValue(node, "is_new", 0) == 1;
			Badge = ParseJSONValue(node, "badge", 0);
			// A missing key leaves -1.0.
			ClosestExpireTime = ParseJSONValue(node, "closest_gift_expire_time", -1.0);
		}
	}

	public class MutableTopInfoModel : ImmutableTopInfoModel
	{
		public MutableTopInfoModel(JSONNode node)
			: base(node)
		{
		}

		/// <summary>
		/// Each typed getter casts the stored base value with as, so it yields null when the stored
		/// object is not the mutable type; the factory overrides below make the mission and gift
		/// box casts succeed.
		/// </summary>
		public new MutableTopMissionInfoModel MissionInfo
		{
			get { return base.MissionInfo as MutableTopMissionInfoModel; }
		}

		public new MutableTopGiftBoxInfoModel GiftBoxInfo
		{
			get { return base.GiftBoxInfo as MutableTopGiftBoxInfoModel; }
		}

		/// <summary>
		/// Null when the response had no "othelloto" section.
		/// </summary>
		public new OthellotoTicketInfoModel OthellotoTicketInfo
		{
			get { return base.OthellotoTicketInfo as OthellotoTicketInfoModel; }
		}

		public void ClearDistRewards()
		{
			// After this DistRewards reads null, which callers must allow for besides an empty
			// reward list.
			DistRewards = null;
		}

		public void ClearResultMessageList()
		{
			ResultMessageList = null;
		}

		public void ChangeCupBgm(bool enabled)
		{
			CupBgm = enabled;
		}

		public void ChangeExistsPvPCampaign(bool enabled)
		{
			ExistsPvPCampaign = enabled;
		}

		protected override ImmutableTopMissionInfoModel CreateTopMission(JSONNode node)
		{
			return new MutableTopMissionInfoModel(node);
		}

		protected override ImmutableTopGiftBoxInfoModel CreateTopGiftBox(JSONNode node)
		{
			return new MutableTopGiftBoxInfoModel(node);
		}

		protected override IOthellotoTicketInfo CreateOthellotoTicket(JSONNode node)
		{
			return new OthellotoTicketInfoModel(node);
		}

	}

	public class MutableTopMissionInfoModel : ImmutableTopMissionInfoModel
	{
		public MutableTopMissionInfoModel(JSONNode node)
			: base(node)
		{
		}

		public void ChangeBadge(int newCount)
		{
			// Stores the value as given, with no clamping.
			Badge = newCount;
		}

		public void ChangeNew(bool isNew)
		{
			IsNew = isNew;
		}
	}

	public class MutableTopGiftBoxInfoModel : ImmutableTopGiftBoxInfoModel
	{
		public MutableTopGiftBoxInfoModel(JSONNode node)
			: base(node)
		{
		}

		public void ChangeBadge(int newCount)
		{
			Badge = newCount;
		}

		public void ChangeNew(bool isNew)
		{
			IsNew = isNew;
		}

	}
}
