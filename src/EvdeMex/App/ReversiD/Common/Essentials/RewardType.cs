namespace EvdeMex.App.ReversiD.Common.Essentials
{
	///<summary>
	/// 報酬の種類enum
	///</summary>
    public enum RewardType
    {
        /// <summary>
        /// Kinds of reward; OTHER is for unrecognized ones.
        /// </summary>
        UNKNOWN,
        VC,//VC
        GOLD,//Gold
        CARD,//カード
        EVOITEM,//進化素材
        EXP,//EXP
        REVERSE_COIN,//リバースコイン
        CUP_POINT,//カップポイント
        BATTLE_COIN,//バトルコイン
        GACHA_TICKET,//ガチャチケット
        OTHELLOTO_TICKET,//オセロト
        OTHER,//不明
        EVENT_COIN,//イベントコイン
    }
}
