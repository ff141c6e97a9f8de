/// <summary>
/// 保存デッキの並び順
/// </summary>
public enum StockDeckSort
{
    /// <summary>
    /// There is no UNKNOWN member, so the default 0 is SAVE_DATE and unset means date order.
    /// </summary>
    SAVE_DATE,  // 保存日順
    FAVORITE,   // お気に入り優先
    TRIBE,      // 種族
    LEADER,     // リーダー
    SAVED_GROUP,// 保存グループ（基本の保存順）
    ALPHABET    // 50音順
}
