namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum ClassCategory
    {
        /// <summary>
        /// The tiers run from bronze up to diamond in member order.
        /// </summary>
        UNKNOWN, // 未定義
        BRONZE, // ブロンズ
        SILVER, // シルバー
        GOLD, // ゴールド
        PLATINUM, // プラチナ
        DIAMOND, // ダイヤモンド
    }
}
