public enum SakashoProductType
{
    /// <summary>
    /// UNKNOWN is 0, so an unset type matches no product kind.
    /// </summary>
    UNKNOWN   = 0, //不明
    VC        = 1, //ゲーム内仮想通貨
    PACK      = 2, //パック
    STRUCTURE = 3, //構築済みデッキ
}
