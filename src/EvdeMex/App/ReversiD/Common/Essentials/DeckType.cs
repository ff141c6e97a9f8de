namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum DeckType
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        NORMAL,//通常デッキ
        CUP,//カップ特有に対応したデッキ
        TRIAL_DECK,//お試しデッキ
        CLASS_MATCH,//クラスマッチ
        TOWER,//タワー
    };
}
