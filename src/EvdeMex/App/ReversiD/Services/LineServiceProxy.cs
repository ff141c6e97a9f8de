#if UNITY_ANDROID
using UnityEngine;
using System;

namespace EvdeMex.App.ReversiD.Services
{
	/// <summary>
	/// LINEサービスの機能を利用してログイン、ログアウトを行うプロキシクラス.
	/// </summary>
	internal class LineServiceProxy: AndroidJavaProxy
	{
		//LINEログイン用のリクエストコード
		private const int REQUEST_CODE = 6433;
		//AndroidからUnityへのメッセージに対応させるためのインスタンス
		private LineServiceCallback callback;
		//LINEのチャンネルID.
		private string channel_id;
		//行うリクエストのタイプ
		internal enum REQ_TYPE
		{
			LOGIN = 0,
			LOGOUT = 1
		}
		private REQ_TYPE type;
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="type">タイプ.</param>
		/// <param name="callback">通知先クラスのインスタンス.</param>
		public LineServiceProxy(REQ_TYPE type, LineServiceCallback callback) : base("com.dena.proxyactivity.IAndroidCallbacks")
		{
			this.type = type;
			//チャンネルIDは環境に合わせて修正するか、読込元を変更して利用して下さい。
			//本ログインライブラリ利用時には、LINEからこのチャンネルIDについて付与されているアプリのセキュリティ情報も必要となります。
			//詳しくは個別にLINEのアカウント担当か、それがない場合はWebのドキュメントを確認して下さい。
			this.channel_id = "YOUR_LINE_CHANNEL_ID";

			//ログインとログアウトの結果を利用するのでここで受け取り
			this.callback = callback;
		}

		/// <summary>
		/// ログアウト、インスタンスなどの後始末を行います。
		/// </summary>
		/// <param name="activity">アプリのアクティビティ情報.</param>
		private void Logout(AndroidJavaObject activity)
		{
			// ApplicationContextの取得
			AndroidJavaObject appContext = activity.Call<AndroidJavaObject>("getApplicationContext");
			// LineApiClientの取得
			AndroidJavaObject builder = new AndroidJavaObject("com.linecorp.linesdk.api.LineApiClientBuilder", appContext, channel_id);
			AndroidJavaObject lineApiClient = builder.Call<AndroidJavaObject>("build");
			// ログアウト実行
			lineApiClient.Call("logout");
			//インスタンスの後始末
			lineApiClient.Dispose();
			appContext.Dispose();
			builder.Dispose();
			// 既存のアクティビティを終了する
			activity.Call("finish");
			//ログアウトは言い換えれば、ログインの結果やエラーなどはない
			//なので単純に正常にログアウトができましたという意味で、
			//成功コールバックに空を渡す
			callback.LINE_SUCCESS(string.Empty);
		}

		/// <summary>
		/// ログイン(正確にはログイン処理を行うアクティビティを起動)します。
		/// </summary>
		/// <param name="activity">アプリのアクティビティ情報.</param>
		private void Login(AndroidJavaObject activity)
		{
			AndroidJavaClass lineLoginApi = new AndroidJavaClass("com.linecorp.linesdk.auth.LineLoginApi");

			// ApplicationContextの取得
			AndroidJavaObject appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

			//LINEログインを実行するインテントの作成
			AndroidJavaObject intent = lineLoginApi.CallStatic<AndroidJavaObject>("getLoginIntent", appContext, channel_id);
			//ログイン用アクティビティを起動
			////リクエストコードを指定して、結果が戻ってくるのを待つ
			activity.Call("startActivityForResult", intent, REQUEST_CODE);
			//インスタンスの後始末
			intent.Dispose();
			appContext.Dispose();
			lineLoginApi.Dispose();
		}
		/// <summary>
		/// onCreate時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ情報.</param>
		/// <param name="savedInstanceState">リソース.</param>
		private void onCreate(AndroidJavaObject activity, AndroidJavaObject savedInstanceState)
		{
			if(type == REQ_TYPE.LOGIN)
			{
				//ログインを呼び出す
				this.Login(activity);
			}
			else
			{
				//ログアウト
				Logout(activity);
			}
		}

		/// <summary>
		/// onDestroy時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">Activity.</param>
		private void onDestroy(AndroidJavaObject activity)
		{
		}

		/// <summary>
		/// onStart時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">Activity.</param>
		private void onStart(AndroidJavaObject activity)
		{
		}

		/// <summary>
		/// onStop時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ.</param>
		private void onStop(AndroidJavaObject activity)
		{
		}
		/// <summary>
		/// onResume時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ.</param>
		private void onResume(AndroidJavaObject activity)
		{
		}
		/// <summary>
		/// onPause時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ.</param>
		private void onPause(AndroidJavaObject activity)
		{
		}
		/// <summary>
		/// RequestPermissions時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ.</param>
		/// <param name="requestCode">Request code.</param>
		/// <param name="permissions">Permissions.</param>
		/// <param name="grantResults">Grant results.</param>
		private void onRequestPermissionsResult(AndroidJavaObject activity, int requestCode, string permissions, int grantResults)
		{
		}
		/// <summary>
		/// ActivityResult時のAndroidからUnityへのリダイレクト
		/// </summary>
		/// <param name="activity">アプリのアクティビティ.</param>
		/// <param name="requestCode">Request code.</param>
		/// <param name="resultCode">Result code.</param>
		/// <param name="data">Data.</param>
		private void onActivityResult(AndroidJavaObject activity, int requestCode, int resultCode, AndroidJavaObject data)
		{
			//LINEのときのみ
			if(requestCode == REQUEST_CODE)
			{
				AndroidJavaClass lineLoginApi = new AndroidJavaClass("com.linecorp.linesdk.auth.LineLoginApi");
				//ログインした結果からログイン情報を取得
				AndroidJavaObject loginResult = lineLoginApi.CallStatic<AndroidJavaObject>("getLoginResultFromIntent",data);
				AndroidJavaClass lineApiResponse = new AndroidJavaClass("com.linecorp.linesdk.LineApiResponse");
				//ログインの結果を取得
				AndroidJavaObject responseCode = loginResult.Call<AndroidJavaObject>("getResponseCode");
				//実際の文字列に変換
				string responseCodeProp =  responseCode.Call<string>("toString");
				//成功の文字列あったら
				if("SUCCESS".Equals(responseCodeProp))
				{
					using (AndroidJavaObject lineCredential = loginResult.Call<AndroidJavaObject>("getLineCredential")) {

						using (AndroidJavaObject accessToken = lineCredential.Call<AndroidJavaObject>("getAccessToken")) {
						               string accTokenStr = accessToken.Call<string>("getAccessToken");
									   //アクセストークンをコールバック
						               callback.LINE_SUCCESS(accTokenStr);
						}
					}
				} 
				else if("CANCEL".Equals(responseCodeProp))
				{
					//キャンセルされた場合、正常としてログイン失敗のメソッドをコールバック
					callback.LINE_FAILED("login canceled");
				}
				else
				{
					//LINE以外の失敗等も含めて失敗としてコールバック
					callback.LINE_FAILED(responseCodeProp == null?"unknown":responseCodeProp);
				}
				//インスタンスの後始末
				lineLoginApi.Dispose();
				loginResult.Dispose();
				lineApiResponse.Dispose();
			}
			// 既存のアクティビティを終了する
			activity.Call("finish");
		}

		/// <summary>
		/// LINEサービスの機能を操作するアクティビティを起動します。
		/// </summary>
		/// <param name="proxy">リダイレクト用のコールバッククラスのインスタンス.</param>
		public static void StartActivity(AndroidJavaProxy proxy)
		{
			//void IAndroidCallbacks.SetCallback(AndroidJavaProxy callback)
			//	 を呼び出したいので、以下の通りActivity経由でクラスのインスタンスを作る
			//Android上でのActivity経由で処理するクラスの識別子を指定
			using (var ProxyActivity = new AndroidJavaClass("com.dena.proxyactivity.ProxyActivity")) {
				ProxyActivity.CallStatic("SetCallback", proxy);
				//以下はActivityの指定
				using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (var currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity")) {
						using (var intent = new AndroidJavaObject("android.content.Intent")) {
							using (var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext")) {
								intent.Call<AndroidJavaObject>("setAction", intent.GetStatic<string>("ACTION_MAIN"));
								intent.Call<AndroidJavaObject>("setClassName", context, "com.dena.proxyactivity.ProxyActivity");
								currentActivity.Call("startActivity", intent);
							}
						}
					}
				}
			}
		}
	}
}
#endif
