using UnityEngine;
using System;

#if UNITY_ANDROID
using EvdeMex.App.ReversiD.Services;
#endif

namespace EvdeMex.App.ReversiD.Services
{
	/// <summary>
	/// Androidのコールバック用クラス.
	/// </summary>
	internal class LineServiceCallback: MonoBehaviour
	{
		//ログイン結果のコールバック
		public Action<string, string> LoginResultCallback;

		/// <summary>
		/// 成功時処理
		/// </summary>
		/// <param name="accessToken">アクセストークン.</param>
		public void LINE_SUCCESS(string accessToken)
		{
			if(this.LoginResultCallback != null){
				this.LoginResultCallback(accessToken, null);
			}
		}
		
		/// <summary>
		/// 失敗時処理
		/// </summary>
		/// <param name="message">エラーメッセージ.</param>
		public void LINE_FAILED(string message)
		{
			//+は、半角スペースに変換する
			message = message.Replace("+", " ");
			message = "LINE連携に失敗しました。\n\n" + "[" + message + "]";
			if(this.LoginResultCallback != null){
				this.LoginResultCallback(null, message);
			}
		}
	}
}

namespace EvdeMex.App.ReversiD.Services
{
	/// <summary>
	/// LINE利用のサービスに特化したクラスです。
	/// </summary>
	public class LINEService
	{
		//通知用のオブジェクト
		private const string CALLBACK_GAMEOBJECT_NAME = "LineServiceCallback";
		//プラットフォーム利用のオブジェクト
		private static GameObject mGameObject = null;

		/// <summary>
		/// ログイン済みかどうか
		/// </summary>
		/// <value><c>true</c> if is logged in; otherwise, <c>false</c>.</value>
		public bool IsLoggedIn {get; private set;}
		public string AccessToken {get; private set;}
		private Action<string> mLoginCallback = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LINEService()
		{
			#if UNITY_ANDROID
			if(mGameObject == null)
			{
				//GameObjectの作成
				mGameObject = new GameObject(CALLBACK_GAMEOBJECT_NAME);
				//MonoBehaviourのスクリプトをアタッチ
				mGameObject.AddComponent<LineServiceCallback>();
			}
			//スクリプトのコンポーネントを取得
			LineServiceCallback callback = mGameObject.GetComponent<LineServiceCallback>();
			//成功失敗の時のコールバックを指定
			callback.LoginResultCallback = this.LoginComplete;
			#endif
		}

		/// <summary>
		/// 後始末（サービスのオブジェクト破棄、コンポーネント破棄等を行います。）
		/// </summary>
		public void Destroy()
		{
			if(mGameObject == null)
			{
				//ない場合は何もしない
				return;
			}
			//スクリプトのコンポーネントを取得
			LineServiceCallback callback = mGameObject.GetComponent<LineServiceCallback>();
			//成功失敗の時のコールバックを指定
			callback.LoginResultCallback = null;
			//GameObjectとコンポーネント破棄
			GameObject.DestroyImmediate(mGameObject);
			//共有のオブジェクトをnullに
			mGameObject = null;
			//ログイン時のコールバック処理
			mLoginCallback = null;
		}

		/// <summary>
		/// ログインを行います。
		/// </summary>
		/// <param name="forceLogout">当該アプリのユーザーがログインしていたら強制ログアウトするかどうか.</param>
		/// <param name="callback">ログイン処理に対するコールバック.</param>
		public void Login(bool forceLogout, Action<string> callback)
		{
			mLoginCallback = callback;
			#if UNITY_ANDROID
			//LINEサービス生成時に作ったゲームオブジェクトからLineCallbackのインスタンスを取得
			LineServiceProxy proxy = new LineServiceProxy(LineServiceProxy.REQ_TYPE.LOGIN, mGameObject.GetComponent<LineServiceCallback>());
			//ログインのActivity起動
			LineServiceProxy.StartActivity(proxy);
			#endif
		}

		/// <summary>
		/// ログインしているユーザーでログアウトを行います。
		/// </summary>
		public void Logout()
		{
			IsLoggedIn = false;
			AccessToken = null;
			// The logout's own report (a success with an empty token) is not the last login's result.
			mLoginCallback = null;
			#if UNITY_ANDROID
			//LINEサービス生成時に作ったゲームオブジェクトからLineCallbackのインスタンスを取得
			LineServiceProxy proxy = new LineServiceProxy(LineServiceProxy.REQ_TYPE.LOGOUT, mGameObject.GetComponent<LineServiceCallback>());
			//ログアウトのActivity起動
			LineServiceProxy.StartActivity(proxy);
			#endif
		}

		/// <summary>
		/// ログインの結果を受け取る
		/// </summary>
		/// <param name="accessToken">アクセストークン.</param>
		/// <param name="errorMessage">エラーメッセージ.</param>
		private void LoginComplete(string accessToken, string errorMessage)
		{
			// A logout is reported as a success with an empty token, which leaves the user logged out.
			IsLoggedIn = (errorMessage == null) && !string.IsNullOrEmpty(accessToken);
			AccessToken = accessToken;
			if(mLoginCallback != null){
				mLoginCallback(errorMessage);
			}
		}
	}
}
