/// <summary> ヘルパーのカテゴリ </summary>
public enum HelperRelation
{
    /// <summary>
    /// Implicit 0, the value when no category has been set.
    /// </summary>
    UNKNOWN,
    FRIEND, //フレンドヘルパー
    GUEST,  //期間限定スカウト
}
