/// <summary>
/// BEGINNER is 0, so an unset field reads as a beginner mission.
/// </summary>
public enum MissionType
{
	BEGINNER = 0, //初心者ミッション
	DAILY = 1,    //毎日ミッション
	EVENT = 2,    //イベントミッション
	TOTAL = 3,    //累計ミッション
}
