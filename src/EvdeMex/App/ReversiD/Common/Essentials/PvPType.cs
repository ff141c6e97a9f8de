namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum PvPType
    {
        /// <summary>
        /// The kinds of player-versus-player match.
        /// </summary>
        UNKNOWN,
        VS_FRIEND,		//VSフレンド対戦
        CLASS_MATCH,	//クラスマッチ
        QUICK,			//クイック対戦
        COLOSSEUM,		//コロセアム
        CUP,			//カップ戦
        BW,				//BW対戦        
        CB,
        CHALLENGERS_BATTLE = CB,
    }
}
