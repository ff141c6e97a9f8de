/// <summary>
/// Stamina recovery reasons: UNKNOWN at 0 and BATTLE, implicitly 1.
/// </summary>
public enum StaminaRecoveryReason
{
	UNKNOWN = 0,
	BATTLE, //戦闘
}
