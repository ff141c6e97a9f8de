namespace EvdeMex.App.ReversiD.Battles.Models
{
	/// <summary>
	/// 状態を列挙します
	/// </summary>
	public enum State
	{
		UNKNOWN,

		START_UP,

		START_PvP,

		START_QUEST,

		/// <summary>
		/// PRE_BATTLE_SETUP(日本語版)
		/// </summary>
		SETUP,

		/// <summary>
		/// Players Turn
		/// </summary>
		PLAYERS_TURN,

		/// <summary>
		/// Opponent's Turn
		/// </summary>
		OPPONENT_TURN,

		/// <summary>
		/// ENDING, FINISH! EPISODE FINAL
		/// </summary>
		END,

		/// <summary>
		/// 諦める！
		/// </summary>
		GIVEUP,

		/// <summary>
		/// 仮想対戦、ボット用
		/// </summary>
		SIMULATION,

		/// <summary>
		/// A PvP match resumed at the player's or the opponent's turn.
		/// </summary>
		PVP_PLAYERS_TURN,
		PVP_OPPONENTS_TURN
	}

	/// <summary>
	/// 送られてきた仮想対戦用パラメータのシミュレータ使用仕様
	///   UNKNOWN:無効なパラメータを送られた
	///   RECORD:盤面記録モード
	///   RECOVERY:盤面復元モード
	/// </summary>
	public enum SnapShootMode
	{
		/// <summary>
		/// Chosen from the parameters received; UNKNOWN marks parameters that could not be used.
		/// </summary>
		UNKNOWN,
		RECORD,
		RECOVERY
	}

	/// <summary>
	/// 仮想対戦用パラメータによる盤面記録・復元にかかる時間を列挙
	/// </summary>
	public enum RecoveryState
	{
		/// <summary>
		/// Recovery phases; NOUSE_HISTORY means recorded history is not used.
		/// </summary>
		NO_NEED_RECOVERY,
		NORMAL_RECOVERING,
		RETRY_RECOVERING,
		NEXT_BATTLE_RECOVERING,
		NOUSE_HISTORY
	}
}
