namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// マス目の特別属性の定義
    ///</summary>
    public enum SpecialCellType
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        HEAL, //ヒールマス
        DMG_A, //特殊ダメージマス
        DMG_B, //特殊ダメージマス
        SAVOID, //特殊回避マス
        QUESTION, //クエスチョンマス
        TREASURE, //宝箱マス
        NONE = UNKNOWN,
        None = UNKNOWN,
    }
}
