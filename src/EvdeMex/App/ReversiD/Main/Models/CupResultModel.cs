/*
 * Result of one CUP battle, read from JSON at construction: which CUP was played, the ranking
 * reached and the points earned, with CupTitleId.UNKNOWN and 0 passed as fallback values.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// CUP戦結果クラス
	/// </summary>
	public class CupResultModel : AppModel, ICupResult {

		public CupResultModel( JSONNode node ) {
			Parse( node );
		}

		/// <summary>CUPタイトルID (対戦したCUPの種類)</summary>
		public CupTitleId CupTitleId { get; private set; }
		/// <summary>ポイント</summary>
		public long Point { get; private set; }
		/// <summary>順位</summary>
		public long Ranking { get; private set; }

		private void Parse( JSONNode node ) {
			CupTitleId = ParseEnum<CupTitleId>( node, "cup_title_id", CupTitleId.UNKNOWN );
			Ranking = ParseJSONValue<long>( node, "ranking", 0 );
			Point = ParseJSONValue<long>( node, "point", 0 );
		}
	}
}
