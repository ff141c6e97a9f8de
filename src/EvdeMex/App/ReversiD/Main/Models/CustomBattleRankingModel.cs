/*
 * Ranking entry for a custom tournament: the base ranking fields plus win, consecutive-win and
 * play counts read from the same node, each given 0 as its fallback.
 */
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会ランキング情報Model
	/// </summary>
	public class CustomBattleRankingModel : RankingModel, ICustomBattleRanking {

		public CustomBattleRankingModel( JSONNode node ): base( node ){}

		/// <summary>勝数</summary>
		public long WinCount { get; private set; }
		/// <summary>連勝数</summary>
		public long ContinuousWinCount { get; private set; }
		/// <summary>対戦数</summary>
		public long PlayCount { get; private set; }

		/// <summary>
		/// JSONParse
		/// </summary>
		protected override void Parse( JSONNode node ) {
			// The base fields are parsed before the counters.
			base.Parse( node );
			WinCount = ParseJSONValue<long>( node, "win_cnt", 0 );
			ContinuousWinCount = ParseJSONValue<long>( node, "continuous_win_cnt", 0 );
			PlayCount = ParseJSONValue<long>( node, "play_cnt", 0 );
		}
	}
}
