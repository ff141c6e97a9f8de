/*
 * Holds the settings a player enters for a custom tournament, together with the fixed choice lists
 * the input screen offers, and checks them before use. The constructor taking a cost limit
 * prepares a creation form capped by the player's own maximum deck cost. The parameterless one
 * opens each range to its widest choice. The paired setters keep each minimum at or below its
 * maximum by moving the other bound, and GetInvalidReasons and GetConfirmMessage read the finished
 * values.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models {
	public static class EnumExtend {
		/// <summary>
		/// Maps each tag and bet type to its display label; a value without a case returns an empty
		/// string.
		/// </summary>
		public static string GetTypeName( this CustomBattleTagType param ) {
			string type = string.Empty;

			switch( param ) {
				case CustomBattleTagType.NONE:
					type = "不指定";
					break;
				case CustomBattleTagType.FUN:
					type = "休閒";
					break;
				case CustomBattleTagType.EARNEST:
					type = "認真";
					break;
				case CustomBattleTagType.SPECIAL:
					type = "特殊";
					break;
			}

			return type;
		}

		public static string GetTypeName( this CustomBattleBetType param) {
			string type = string.Empty;

			switch( param ) {
				case CustomBattleBetType.UNKNOWN:
					type = "不指定";
					break;
				case CustomBattleBetType.FREE:
					type = "自由";
					break;
				case CustomBattleBetType.COIN:
					type = "硬幣";
					break;
			}

			return type;
		}
	}

	/// <summary>
	/// 自訂大會建立画面 InputModel
	/// </summary>
	public class CustomBattleAreaInputModel {

		// 毎分最低参加者数
		public static int MIN_USER_CAPACITY {
			get {
				return 10;
			}
		}

		public static readonly int MAX_USER_CAPACITY = 1000;

		public static readonly int[] DURATIONS = new int[] { 5, 15, 30, 60 };

		// 募集時間
		public static readonly int DEFAULT_DURATION = 15;

		// 制限コスト
		public static readonly int LIMIT_COST = 200;
		/// <summary>
		/// Cost choices in descending steps of 10, from 200 to 80; the constructors take their cost
		/// bounds from this list.
		/// </summary>
		public static readonly int[] COST_LIST = new int[] { 200, 190, 180, 170, 160, 150, 140, 130, 120, 110, 100, 90, 80 };
		public static readonly DeckMaster[] DECKMASTER_LIST = new DeckMaster[] { DeckMaster.COMBINATION, DeckMaster.CONTROL, DeckMaster.BEATDOWN, DeckMaster.DECK };
		public static readonly int[] CAPACITIES = new int[] { 1000, 500, 300, 100, 50, 10 };

		/// <summary>
		/// Each entry pairs a larger minute value with a smaller one, listed from 60/51 down to
		/// 10/0; the parameterless constructor selects the last pair.
		/// </summary>
		public static readonly int[][] ENTRY_REMAIN_MINUTES_LIST = new int[][] { new int[] { 60, 51 }, new int[] { 50, 41 }, new int[] { 40, 31 }, new int[] { 30, 21 }, new int[] { 20, 11 }, new int[] { 10, 0 } };

		/// <summary>
		/// 最低人数(毎分人数)取得
		/// </summary>
		/// <param name="userCapacity"></param>
		/// <returns></returns>
		public static int GetNeedUserNum( int userCapacity ) {
			// Rounds 80 percent of the capacity up, e.g. 10 gives 8 and 11 gives 8.8, returned as
			// 9.
			return Mathf.CeilToInt( userCapacity * 0.8f );
		}

		// コンストラクター
		public CustomBattleAreaInputModel( int userMaxCost, CustomBattleTagType tag, IList<string> boardIdList ) {
			// MinCapacity and MinDeckCost are not set here and stay at 0.
			BetBattleCoin = 0;
			MaxCapacity = MAX_USER_CAPACITY;
			EntryDuration = DEFAULT_DURATION;
			// 最大コスト
			for( int i = 0; i < COST_LIST.Length; i++ ) {
				MaxDeckCost = COST_LIST[i];
				if( MaxDeckCost <= userMaxCost ) {
					break;
				}
			}
			Tag = tag;
			DeckMasterList = new List<DeckMaster>();
			// Only the first board id is kept, so boardIdList must hold at least one entry.
			BoardIdList = new List<string> { boardIdList[0] };
		}

		// コンストラクター
		public CustomBattleAreaInputModel() {
			BetType = CustomBattleBetType.UNKNOWN;
			// 参加人数
			MinCapacity = CAPACITIES[CAPACITIES.Length - 1];
			MaxCapacity = CAPACITIES[0];
			// 最大コスト
			// 最低コスト
			MinDeckCost = COST_LIST[COST_LIST.Length - 1];
			MaxDeckCost = COST_LIST[0];
			Tag = CustomBattleTagType.NONE;
			DeckMasterList = new List<DeckMaster>();
			EntryRemainMinutes = ENTRY_REMAIN_MINUTES_LIST[ENTRY_REMAIN_MINUTES_LIST.Length - 1];
			IsBonus = false;
		}

		// サーバー保持用
		public string BattleId { get; set; }

		public int BetBattleCoin { get; set; }
		public CustomBattleBetType BetType { get; set; }
		public string Name { get; set; }
		public string Password { get; set; }
		// ユーザー最大数
		public int MaxCapacity { get; private set; }
		public int MinCapacity { get; private set; }

		public void SetMaxCapacity( int capacity ) {
			MaxCapacity = capacity;
			// Lowering the maximum below the minimum drags the minimum down with it; e.g. with
			// minimum 50, SetMaxCapacity(30) leaves both at 30. The cost setters below follow the
			// same rule.
			if( MaxCapacity < MinCapacity ) {
				MinCapacity = MaxCapacity;
			}
		}

		public void SetMinCapacity( int capacity ) {
			MinCapacity = capacity;
			if( MaxCapacity < MinCapacity ) {
				MaxCapacity = MinCapacity;
			}
		}

		// 募集時間
		public int EntryDuration { get; set; }

		// 参加コスト
		public int MaxDeckCost { get; private set; }
		public int MinDeckCost { get; private set; }
		public void SetMaxDeckCost( int cost ) {
			MaxDeckCost = cost;
			if( MaxDeckCost < MinDeckCost ) {
				MinDeckCost = MaxDeckCost;
			}
		}

		public void SetMinDeckCost( int cost ) {
			MinDeckCost = cost;
			if( MaxDeckCost < MinDeckCost ) {
				MaxDeckCost = MinDeckCost;
			}
		}

		// デッキマスタ
		public List<DeckMaster> DeckMasterList { get; set; }
		// Tag
		public CustomBattleTagType Tag { get; set; }
		// ボード
		public List<string> BoardIdList { get; set; }
		// 残り時間
		public int[] EntryRemainMinutes { get; set; }
		// Flag：ボーナス
		public bool IsBonus { get; set; }

		// 入力チェック
		public string GetInvalidReasons( long userBattleCoin ) {
			string error = null;
			// NG チェック
			if( string.IsNullOrEmpty( Name ) ) {
				error = "・請輸入大會名稱";
			}
			if( Tag == CustomBattleTagType.NONE ) {
				error = "・標籤沒有指定";
			}
			// 人数
			if( MaxCapacity < MIN_USER_CAPACITY || MaxCapacity > MAX_USER_CAPACITY ) {
				error = "・最大參加人數不正確";
			}

			// 対戦コイン
			if( userBattleCoin < BetBattleCoin ) {
				error = "・對戰幣不足";
			}

			return error;
		}

		// 自訂大会確認メッセージ作成
		public string GetConfirmMessage() {
			// Only a bet of 0 or 1 yields a confirmation; any other amount returns the fallback
			// text with the amount appended.
			switch( BetBattleCoin ) {
				case 0:
					return "要舉辦「" + Name + "」嗎？？\n\n・開始前還可以取消。\n・在最低參加人數達成前無法開始。";
				case 1:
					string strCoin = HtmlUtils.BattleCoin( BetBattleCoin, true );
					return "確定要消費" + strCoin + "、舉辦「" + Name + "」を嗎?\n\n・開始前還可以取消。\n・在最低參加人數達成前無法開始。對戰幣將會返還禮物箱。";
				default:
					return "不正確的自訂大會類型\n\n" + BetBattleCoin;
			}
		}
	}
}
