/*
 * Update for a custom tournament: the current number of participants, with 0 as the fallback, and
 * the result messages from the same node.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会更新情報
	/// </summary>
	public class CustomBattleInfoUpdateModel : AppModel {

		public CustomBattleInfoUpdateModel( JSONNode node ) {
			Parse( node );
		}

		public int CurrentUserNum { get; private set; }
		public ResultMessageListModel ResultMessageList { get; private set; }

		/// JSONParse
		private void Parse( JSONNode node ) {

			// 現在の参加者数
			CurrentUserNum = ParseJSONValue<int>( node, "current_user_num", 0 );

			// 結果メッセージリストModel作成
			ResultMessageList = new ResultMessageListModel( node );
		}
	}
}
