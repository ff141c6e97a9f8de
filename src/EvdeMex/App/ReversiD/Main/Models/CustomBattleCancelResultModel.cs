/*
 * Result of cancelling a custom tournament; the constructor parses the node at once and keeps only
 * the result messages, which ResultMessageListModel reads from the whole response node.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会キャンセル結果クラス
	/// </summary>
	public class CustomBattleCancelResultModel : AppModel {

		public CustomBattleCancelResultModel( JSONNode node ) {
			Parse( node );
		}

		/// <summary>  結果メッセージ  </summary>
		public ResultMessageListModel ResultMessageList { get; private set; }

		/// JSONParse
		private void Parse( JSONNode node ) {

			// 結果メッセージリストModel作成
			ResultMessageList = new ResultMessageListModel( node );
		}
	}
}
