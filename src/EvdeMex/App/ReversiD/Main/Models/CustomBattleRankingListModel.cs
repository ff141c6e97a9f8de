/*
 * List of custom tournament ranking entries read from the "ranking" array of a response; when that
 * key fails ValidateJSONValue, the list stays empty.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会ランキングリストModel
	/// </summary>
	public class CustomBattleRankingListModel : AppModel, IEnumerable {

		private List<ICustomBattleRanking> mList;

		public CustomBattleRankingListModel( JSONNode node ) {
			mList = new List<ICustomBattleRanking>();
			Parse( node );
		}

		/// <summary>リストのゲットアクセサ</summary>
		public int Count { get { return mList.Count; } }
		/// <summary>IndexのゲットアクセサでList内のModelを返す</summary>
		public ICustomBattleRanking this[int index] { get { return mList[index]; } }
		/// IEnumeratorのインスタンスを返す
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<ICustomBattleRanking>( mList );
		}

		/// <summary>
		/// Virtual, so a subclass can build a different ICustomBattleRanking for each entry; Parse
		/// calls it once per array element, in order.
		/// </summary>
		protected virtual ICustomBattleRanking CreateRankingModel( JSONNode node ) {
			return new CustomBattleRankingModel( node );
		}

		/// JSONParse
		private void Parse( JSONNode node ) {

			// ランキング情報リスト解析
			if( !ValidateJSONValue( node, "ranking" ) ) {
				return;
			}
			JSONArray list = node["ranking"].AsArray;
			foreach( JSONNode info in list ) {
				mList.Add( CreateRankingModel( info ) );
			}
		}
	}
}
