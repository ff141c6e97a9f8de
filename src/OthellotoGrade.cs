/// <summary>
/// Othellotoの等級
/// </summary>
public enum OthellotoGrade
{
	/// <summary>
	/// UNKNOWN is 0, so GRADE_1 to GRADE_5 are 1 to 5 and GRADE_S is 6.
	/// </summary>
	UNKNOWN,
	GRADE_1,
	GRADE_2,
	GRADE_3,
	GRADE_4,
	GRADE_5,
	GRADE_S,
}
