using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// PvPイベント情報を保持するクラス
	/// </summary>
	public interface IPvPCampaignModel
	{
		/// <summary>
		/// Identity, schedule and display settings for one PvP campaign.
		/// </summary>
		PvPCampaignType CampaignType{ get; }
		string Id{ get; }
		string Name{ get; }
		/// <summary>
		/// Battles are accepted only between BattleFromTime and BattleToTime.
		/// </summary>
		double BattleFromTime { get; }
		double BattleToTime { get; }
		/// <summary>
		/// Flag string that selects UI variations for this campaign.
		/// </summary>
		string UIFlag { get; }
		string BannerURL { get; }
		string CampaignURL { get; }
		/// <summary>
		/// Tutorial progress bits tied to this campaign.
		/// </summary>
		TutorialStatusBit TutorialStatusBit { get; }

		/// <summary>
		/// Builds the banner shown for this campaign from BannerURL and the related fields.
		/// </summary>
		IBanner GetBannerModel();
		
		/// <summary>
		/// 現在挑戦出来るかどうか
		/// </summary>
		/// <returns><c>true</c>, if usable,
		/// <c>false</c> otherwise.</returns>
		bool Usable();

		/// <summary>
		/// バッジ表示するかどうか
		/// </summary>
		/// <returns><c>true</c>, バッジ表示する <c>false</c> バッジ表示しない </returns>
		bool RequiredDisplayBadge();
	}
}
