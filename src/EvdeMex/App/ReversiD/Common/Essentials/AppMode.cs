namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// アプリケーションの動作状態を定義する
    ///</summary>
    public enum AppMode
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        WITHOUT_ACCOUNT,	//アカウント未作成
        DEVELOPMENT,      //開発後プレテスト
        PRODUCT,		 //製品用
    }
}
