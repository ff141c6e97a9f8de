/*
 * List of custom tournament results built from a node that is itself the array, one
 * ImmutableCustomBattleResultModel per element. A null node, or a null AsArray result, leaves the
 * list empty.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class ImmutableCustomBattleResultListModel : AppModel, IEnumerable {

		private List<ImmutableCustomBattleResultModel> mList = new List<ImmutableCustomBattleResultModel>();

		public ImmutableCustomBattleResultListModel( JSONNode node ) {
			if( node == null ) {
				return;
			}
			// The node is read directly as a JSON array, not through a key.
			Parse( node.AsArray );
		}

		/// <summary>リストの要素数ゲットアクセサ</summary>
		public int ResultCount { get { return mList.Count; } }
		/// <summary>Indexの要素取得アクセサ</summary>
		public ImmutableCustomBattleResultModel this[int index] { get { return mList[index]; } }

		/// IEnumeratorのインスタンスを返す
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<ImmutableCustomBattleResultModel>( mList );
		}

		/// JSONParse
		private void Parse( JSONArray ary ) {

			if( ary == null ) {
				return;
			}

			foreach( JSONNode node in ary ) {
				mList.Add( new ImmutableCustomBattleResultModel( node ) );
			}
		}
	}
}
