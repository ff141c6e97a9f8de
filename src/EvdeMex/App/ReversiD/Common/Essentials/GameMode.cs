namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// ゲームモード
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN, // 不明
        QUEST, // クエストモード
        PVP, // ＰｖＰモード
        FIRST_PLAY, // 初回プレイモード
        HOW_TO_BATTLE, // あそびかたモード
    };
}
