/*
 * Wraps one search result; the whole node is parsed into a CustomBattleAreaModel at construction.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会検索クラス
	/// </summary>
	public class CustomBattleSearchModel : AppModel {

		public CustomBattleSearchModel( JSONNode node ) {
			Parse( node );
		}

		/// <summary>自訂大会</summary>
		public CustomBattleAreaModel BattleArea { get; private set; }

		private void Parse( JSONNode node ) {
			BattleArea = new CustomBattleAreaModel( node );
		}
	}
}
