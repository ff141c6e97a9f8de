/// <summary>
/// Only OK (0) allows evolving. Value 1 combines reasons 2 and 3.
/// </summary>
public enum EvolveDisableReason
{
    OK 				   = 0, //合成可能
    MAX_LEVEL_AND_SHORT_NEED_ITEMS = 1, //最大レベルかつ必要素材足りない
    MAX_LEVEL          = 2, //最大レベル
    SHORT_NEED_ITEMS   = 3, //必要素材足りない
    SELECT_NEED_ITEMS   = 4, //必要素材が足りている
}
