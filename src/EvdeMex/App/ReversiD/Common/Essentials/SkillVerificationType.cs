namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// カードのスキルの検証タイプ
    ///</summary>
    public enum SkillVerificationType
    {
        /// <summary>
        /// Checks run against card skills for each skill kind.
        /// </summary>
        UNKNOWN,
        CTR_S, // カウンター
        CTR_T, // カウンター（対象が特定のタイプ）
        HL_S, // ヒール
        PR_A, // 防御力貫通
        PR_S, // 防御力貫通(スキルのみ）
        DSCL_S, // 龍鱗
        PS_A, // ポイズン
        PS_S, // ポイズン(スキルのみ）
        UND_S, // 不死系スキル
        DMG_S, // ダメージ関連
    }
}
