/*
 * Keeps the detail entries of custom tournaments from the "custom_battle" array and lets a single
 * entry be looked up or swapped by tournament id. A null node yields an empty list.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会詳細リストクラス
	/// </summary>
	public class CustomBattleReportListModel : AppModel, IEnumerable {

		private List<CustomBattleReportModel> mList = new List<CustomBattleReportModel>();

		public CustomBattleReportListModel( JSONNode node ) {
			if(node == null ) {
				return;
			}
			Parse( node );
		}

		/// <summary>自訂大会リストのゲットアクセサ</summary>
		public int Count { get { return mList.Count; } }
		/// <summary>Indexの要素取得アクセサ</summary>
		public CustomBattleReportModel this[int index] { get { return mList[index]; } }

		/// <summary>
		/// 自訂大会詳細を取得する。
		/// </summary>
		/// <param name="battleId">対象の自訂大会ID。</param>
		/// <returns>自訂大会詳細Model。nullの場合は未取得。</returns>
		public CustomBattleReportModel GetReport( string battleId ) {
			// Returns the first entry whose tournament id equals battleId, or null when none
			// matches.
			return mList.FirstOrDefault( report => report.BattleArea.Id == battleId );
		}

		/// <summary>
		/// 指定した自訂大会詳細情報を更新する。
		/// </summary>
		/// <param name="detail">自訂大会詳細情報。</param>
		public void Update( CustomBattleReportModel detail ) {

			if( detail == null ) {
				return;
			}

			// Replaces the first entry with the same tournament id; a detail whose id is not in
			// the list is dropped, not appended.
			for( int i = 0; i < mList.Count; i++ ) {
				if( mList[i].BattleArea.Id == detail.BattleArea.Id ) {
					mList[i] = detail;
					break;
				}
			}
		}

		/// IEnumeratorのインスタンスを返す
		public IEnumerator GetEnumerator() {
			return new ListEnumerator<CustomBattleReportModel>( mList );
		}

		/// JSONParse
		private void Parse( JSONNode node ) {

			if( node == null ) {
				return;
			}

			foreach( JSONNode info in node["custom_battle"].AsArray ) {
				mList.Add( new CustomBattleReportModel( info ) );
			}
		}
	}
}
