/// <summary>
/// OK is 0, the default. Every other member names a reason a draw is refused.
/// </summary>
public enum GachaDisableReason {
    OK,             //ガチャ挽けます
    MAX_BOX_SLOT,   //最大box数OVER orz
    SHORT_STARPIECE, //スターピースが足りねぇ orz;
    SHORT_GOLD,      //リバースコインが足りねぇ
    SHORT_EVENTCOIN, //イベントコインが足りねぇ
}
