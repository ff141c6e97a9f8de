/*
 * Builds the player-versus-player model from JSON: the event area list, class match info, two
 * campaign lists and a finished time for the practice-match incentive. GetPvPCampaignBannerList
 * turns that state into banners, and GetPvPCampaignMessageList maps those banners to their
 * descriptions.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	
	/// <summary>
	/// VsPlayerModel
    /// </summary>
	public class VsPlayerModel : VsModel {
		
		/// <summary>
		/// The base constructor calls the Parse override below, so every field here is set during
		/// base construction.
		/// </summary>
		public VsPlayerModel(JSONNode node) : base(node){
		}

		/// <summary>
		/// Private; callers see only IsPvPIncentiveFinished, which is derived from it.
		/// </summary>
		private double PvPIncentiveFinishedTime { get; set; }

        public ImmutableClassMatchInfoModel ClassMatchInfo { get; private set; }

        private ImmutableNetCafeCampaignListModel NetCafeCampaignList { get; set; }
		
		private ImmutableOthellonianPvPCampaignListModel OthellonianPvPCampaignList { get; set; }
		
		public bool IsPvPIncentiveFinished { get; private set; }
		
		public string PvPIncentiveMessage { get; private set; }
		
		public List<string> GetPvPCampaignMessageList()
		{
			// Messages follow banner order, one description per banner.
			var bannerList = GetPvPCampaignBannerList();
			var messageList = new List<string>();
			bannerList.ForEach(banner => {
				messageList.Add(banner.Description); 
			});
			return messageList;
		}
		
		/// <summary>
		/// Returns up to three banners in a fixed order: the practice incentive while it is
		/// unfinished, then a usable net cafe campaign, then a usable Othellonian campaign.
		/// </summary>
		public List<IBanner> GetPvPCampaignBannerList()
		{
			var result = new List<IBanner>();
			
			if (!IsPvPIncentiveFinished) {
				var banner = new BannerModel();
				banner.ButtonEnabled = true;
				banner.Type = BannerType.PVP_INCENTIVE_CAMPAIGN;
				banner.BannerUrl = StaticData.Instance.TrainingMatchIncentiveBannerURL;
				banner.WebUrl = StaticData.Instance.TrainingMatchIncentiveURL;
				banner.Description = PvPIncentiveMessage;
				result.Add(banner);
			}
			
			// A null result means no usable campaign, so no banner is added.
			var netCafeCampaign = NetCafeCampaignList.GetUsableCampaign();
			if (netCafeCampaign != null) {
				result.Add(netCafeCampaign.GetBannerModel());
			}
			
			var othellonianPvPCampaign = OthellonianPvPCampaignList.GetUsableCampaign();
			if (othellonianPvPCampaign != null) {
				result.Add(othellonianPvPCampaign.GetBannerModel());
			}
			
			return result;
		}
		
		protected override void Parse(JSONNode node)
		{
			// The base Parse in VsModel has an empty body.
			base.Parse(node);

			mAllEventList = new BattleAreaListModel(node == null ? null : node);
			
			// The class match info is evaluated against the clock time at parse.
			ClassMatchInfo = new ImmutableClassMatchInfoModel(APIClock.Instance.Now, node == null ? null : node["class_match"]);
			
			NetCafeCampaignList = new ImmutableNetCafeCampaignListModel(node == null ? null : node["netcafe_cp"]);
			
			OthellonianPvPCampaignList = new ImmutableOthellonianPvPCampaignListModel(node == null ? null : node["othellonian_pvp_cp"]);
            // 练习对战特典達成時刻
            PvPIncentiveFinishedTime = ParseJSONValue(node, "pvp_incentive_finished_time", 0.0);
            
           
            // 練習対戦でスターストーンを140個ゲットキャンペーンが終わったか
            IsPvPIncentiveFinished = PvPIncentiveFinishedTime > 0;
            
            // A fixed text with inline font markup, set whatever the node holds.
            PvPIncentiveMessage = "現在遊玩<font color=#52e16d>『練習對戰』</font><font color=#ffff00>最多可獲得140顆</font><font color=#52e16d>『星石』</font>！";
            
        }
		
		
    }

}
