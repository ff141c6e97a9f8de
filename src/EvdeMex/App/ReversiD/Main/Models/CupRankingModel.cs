/*
 * Ranking entry for CUP play. On top of the base ranking fields, it reads from the same JSON node
 * the win, consecutive-win and play counts and the CUP the player currently takes part in.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// CUPランキング情報Model
	/// </summary>
	public class CupRankingModel : RankingModel, ICupRanking {

		public CupRankingModel( JSONNode node ): base( node ){}

		/// <summary>勝数</summary>
		public long WinCount { get; private set; }
		/// <summary>連勝数</summary>
		public long ContinuousWinCount { get; private set; }
		/// <summary>対戦数</summary>
		public long PlayCount { get; private set; }
		/// <summary>現在CUPタイトルID (現在参加しているCUPの種類)</summary>
		public CupTitleId CurrentCupTitleId { get; private set; }

		/// <summary>
		/// JSONParse
		/// </summary>
		protected override void Parse( JSONNode node ) {
			// Base fields are parsed first, then the CUP values; each counter is given 0 as its
			// fallback and the title id is given UNKNOWN.
			base.Parse( node );
			WinCount = ParseJSONValue<long>( node, "win_cnt", 0 );
			ContinuousWinCount = ParseJSONValue<long>( node, "continuous_win_cnt", 0 );
			PlayCount = ParseJSONValue<long>( node, "play_cnt", 0 );
			CurrentCupTitleId = ParseEnum<CupTitleId>( node, "curr_cup_title_id", CupTitleId.UNKNOWN );
		}
	}
}
