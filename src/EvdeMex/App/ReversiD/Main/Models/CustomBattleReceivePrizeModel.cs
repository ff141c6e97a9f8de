/*
 * Result of claiming a custom tournament prize: the prize list from the "prize" child node and the
 * result messages from the whole node, both parsed at construction.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会受取結果クラス
	/// </summary>
	public class CustomBattleReceivePrizeModel : AppModel {

		public CustomBattleReceivePrizeModel( JSONNode node ) {
			Parse( node );
		}

		/// <summary>  景品リストModel  </summary>
		public PrizeModel Prize { get; private set; }
		/// <summary>  結果メッセージ  </summary>
		public ResultMessageListModel ResultMessageList { get; private set; }

		/// JSONParse
		private void Parse( JSONNode node ) {

			// 景品リストModel作成
			Prize = new PrizeModel( node["prize"], 5 );

			// 結果メッセージリストModel作成
			ResultMessageList = new ResultMessageListModel( node );
		}
	}
}
