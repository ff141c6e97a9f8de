public enum PvPConnectionState
{
	/// <summary>
	/// Implicit values run from OPENED (1) to SOCKET_ERROR (10). The last four describe
	/// disconnection or errors.
	/// </summary>
	UNKNOWN = 0,
	OPENED,                 //接続完了
	AUTH_SUCCEED,           //認証成功
	INVITED_FROM_HOST,      //ホストから招待された状態
	ENTERED_ROOM_AS_HOST,   //ルームにホスト（マッチメイク側）として入室した状態
	ENTERED_ROOM_AS_GEUST,  //ルームにゲスト（検索側）として入室した状態
	COMEIN_GUEST,		    //相手が入室した状態
	DISCONNECTED_OPPONENT,  //相手から切断したら
	DISCONNECTED,		    //切断した状態
	SERVICE_ERROR,          //サービス側のエラー
	SOCKET_ERROR,           //ソケットエラー
}
