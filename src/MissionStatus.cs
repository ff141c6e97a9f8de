/// <summary>
/// Values rise with progress: 1 in progress, 2 achieved, 3 reward claimed.
/// </summary>
public enum MissionStatus
{
    UNKNOWN = 0,

    PROGRESS = 1, //進行中
    ACHIEVE = 2,  //達成
    COMPLETE = 3, //報酬受取済み
}
