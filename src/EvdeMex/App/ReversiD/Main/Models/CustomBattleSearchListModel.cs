/*
 * Holds custom tournament search results, one CustomBattleSearchModel per element of the
 * "custom_battle" array, in response order. A null node leaves the list empty, and no member
 * changes the list after construction.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会検索結果クラス
	/// </summary>
	public class CustomBattleSearchListModel : AppModel, IEnumerable {

		private List<CustomBattleSearchModel> mList = new List<CustomBattleSearchModel>();

		public CustomBattleSearchListModel( JSONNode node ) {
			if(node == null ) {
				return;
			}
			Parse( node );
		}

		/// <summary>自訂大会リストのゲットアクセサ</summary>
		public int Count { get { return mList.Count; } }
		/// <summary>Indexの要素取得アクセサ</summary>
		public CustomBattleSearchModel this[int index] { get { return mList[index]; } }

		/// IEnumeratorのインスタンスを返す
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<CustomBattleSearchModel>( mList );
		}

		/// JSONParse
		private void Parse( JSONNode node ) {

			if(node == null ) {
				return;
			}

			foreach( JSONNode info in node["custom_battle"].AsArray ) {
				mList.Add( new CustomBattleSearchModel( info ) );
			}
		}
	}
}
