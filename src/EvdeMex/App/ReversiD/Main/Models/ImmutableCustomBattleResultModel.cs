/*
 * One custom tournament result holding its messages: every element of the "message" array becomes
 * a ResultMessageModel, in array order.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class ImmutableCustomBattleResultModel : AppModel {

		public ImmutableCustomBattleResultModel( JSONNode node ) {
			Parse( node );
		}

		public List<ResultMessageModel> MessageList { get; private set; }

		private void Parse( JSONNode node ) {

			// メッセージリスト
			MessageList = new List<ResultMessageModel>();
			foreach( JSONNode cp in node["message"].AsArray ) {
				MessageList.Add( new ResultMessageModel( cp ) );
			}
		}
	}
}
