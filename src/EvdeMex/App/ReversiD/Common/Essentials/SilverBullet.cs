namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// ユーザー個人単位での計算式上書用変数を格納するために定義するクラス
    ///</summary>
    public struct SilverBullet
    {
        /// <summary>
        /// A default value has null strings, Add 0 and Mlt 0.
        /// </summary>
        public string Type; // SilverBullet 種別
        public string VariableName; // スキル式を上書く際の変数
        public int Add; // 上書きの際の初期値に足す値
        /// <summary>
        /// Decimal keeps the multiplier exact when the formula is overridden.
        /// </summary>
        public decimal Mlt; // 上書きの際に使用する値
    }
}
