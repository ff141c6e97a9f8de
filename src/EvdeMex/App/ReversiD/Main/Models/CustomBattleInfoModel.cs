/*
 * Snapshot of the player's custom tournament situation, built from one response node: status,
 * prize, the tournament itself, result messages and the list of allowed board ids. The view reads
 * ResultMessageList once and then clears it. Update and UpdatePrize refresh the tournament and the
 * prize in place.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 自訂大会情報クラス
	/// </summary>
	public class CustomBattleInfoModel : AppModel {

		public CustomBattleInfoModel( JSONNode node ) {
			Parse( node );
		}

		/// <summary>  ステータス情報  </summary>
		public ICustomBattleStatus Status { get; private set; }
		/// <summary>  自訂大会  </summary>
		public CustomBattleAreaModel BattleArea { get; private set; }
		/// <summary>  景品  </summary>
		public IPrize Prize { get; private set; }
		/// <summary>  結果メッセージ  </summary>
		public ResultMessageListModel ResultMessageList { get; private set; }
		/// <summary>  対戦ボードID  </summary>
		public IList<string> BoardIdList { get; private set; }

		/// <summary>Viewへの情報通知を行ったのでリザルトメッセージリストをクリアする。</summary>
		public void ClearResultMessageList() {
			// After this call ResultMessageList is null, so later readers must check for null.
			ResultMessageList = null;
		}

		/// <summary>
		/// 情報を更新する。
		/// </summary>
		public void Update() {
			BattleArea.UpdateAll();
		}

		/// <summary>
		/// 景品を更新する。
		/// </summary>
		/// <param name="newPrize">新しい景品。</param>
		public void UpdatePrize( IPrize newPrize ) {
			Prize = newPrize;
		}

		/// JSONParse
		private void Parse( JSONNode node ) {

			// 自訂大会情報
			Status = new CustomBattleStatusModel( "custom_battle_status", "custom_battle_status_message", node );

			// 景品リストModel作成
			Prize = new PrizeModel( node["prize"], 5 );

			// 自訂大会リストModel作成
			BattleArea = new CustomBattleAreaModel( node );
			// A non-empty tournament id in the response marks the player as already joined.
			if( !string.IsNullOrEmpty( BattleArea.Id ) ) {
				BattleArea.IsJoined = true;
			}

			// 結果メッセージリストModel作成
			ResultMessageList = new ResultMessageListModel( node );

			// 自訂大会対戦ボードIDリスト
			List<string> list = new List<string>();
			// Board ids are copied as plain strings in array order.
			foreach( JSONNode cp in node["custom_battle_board_id_list"].AsArray ) {
				list.Add( cp.Value );
			}
			BoardIdList = list;
		}
	}
}
