public enum TickerType
{
    /// <summary>
    /// Implicit values: JOIN 1 to POINT 5, then CONTINUOUS_WIN_CNT 6.
    /// </summary>
    UNKNOWN,
    JOIN,                   //参加
    START,                  //開始
    WIN,                    //勝利
    RANKING,                //ランキング
    POINT,                  //点数

    CONTINUOUS_WIN_CNT,     //連続勝利数
}
