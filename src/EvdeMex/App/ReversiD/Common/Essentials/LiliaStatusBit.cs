/*
 * LILIA_GACHA through CLASSMATCH take the values 1 to 6; INACTIVE and NON_TAB are aliases of
 * UNKNOWN at 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum LiliaStatusBit
    {
        UNKNOWN,
        LILIA_GACHA,//リリアガチャ
        QUICK_BATTLE,//クイック対戦
        QUEST,//クエスト
        POWER_UP,//パワーアップ
        DAIRY_COLOSSEUM, //日替わりコロシアム
        CLASSMATCH,//クラスマッチ
        INACTIVE = UNKNOWN,
        NON_TAB = UNKNOWN,
    }
}
