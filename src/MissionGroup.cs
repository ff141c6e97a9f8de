/// <summary>
/// Mission groups: UNKNOWN is 0, three beginner tiers take 1 to 3, COMPLETE takes 4.
/// </summary>
public enum MissionGroup
{
	UNKNOWN = 0,
	BEGINNER_A = 1,
	BEGINNER_B = 2,
	BEGINNER_C = 3,
	COMPLETE = 4
}
