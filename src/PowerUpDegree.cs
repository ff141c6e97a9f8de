/// <summary>
/// カードの育成度
/// </summary>
///
public enum PowerUpDegree
{
    /// <summary>
    /// Values 1 to 4 rise with the multiplier. FAILURE is 5 even though it means a decrease.
    /// </summary>
    UNKNOWN,
    NORMAL,     //等倍
    SUCCESS,    //1.1倍
    EXCELLENT,  //1.3倍
    MARVELOUS,  //1.5倍

    FAILURE,    //減少
}
