/// <summary>
/// 対戦モード(Validation)
/// </summary>
public enum PvPReadyType
{
	/// <summary>
	/// Values run in order: SLEEPING is 1, FD is 2, and so on up to CB at 10.
	/// </summary>
	UNKNOWN = 0,

	SLEEPING, // 初回起動
	FD,       // FRIEND_DIRECT
	FL,       // FRIEND_LIST
	FN,       // FRIEND_NEAR
	CM,       // CLASS_MATCH
	QU,       // QUICK
	CS,       // COLOSSEUM
	CP,       // CUP
	BW,       // BWMATCH
	CB,       // CUSTOM_BATTLE_MATCH
}
