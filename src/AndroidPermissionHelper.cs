/*
 * Asks Android for a runtime permission by launching a separate proxy activity and passing the
 * grant result back to C#. RequestPermission hands a RequestPermissionProxy to StartActivity,
 * which registers it as the Java side's static callback and then starts that activity. The proxy
 * requests the permission in onStart and, when the result arrives, calls the C# callback and
 * finishes the activity. Check wraps this in a coroutine that skips the request below API level 23
 * and otherwise waits frame by frame until the callback fires.
 */
using System;
using System.Collections;
using UnityEngine;

public static class AndroidPermissionHelper
{
	public const string GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";
	public const string ACCESS_FINE_LOCATION = "android.permission.ACCESS_FINE_LOCATION";

	private const int PERMISSION_GRANTED = 0;
	/// <summary>
	/// Android grants permissions at install time below API level 23, so Check reports true there
	/// without asking.
	/// </summary>
	private const int TARGET_SDK_VERSION = 23;

	public static void RequestPermission(string permission, Action<bool> callback)
	{
		StartActivity(new RequestPermissionProxy { permissionName  = permission, callback = callback });
	}

	public static IEnumerator Check(string permission, Action<bool> callback)
	{
		int sdk_version = 0;
		using (var version_class = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			sdk_version = version_class.GetStatic<int>("SDK_INT");
		}

		if(sdk_version < TARGET_SDK_VERSION)
		{
			callback(true);
			yield break;
		}
		// The wrapping callback sets this so the loop below ends; until then the coroutine yields
		// every frame.
		bool isCallbacked = false;

		RequestPermission( permission, (bool result) =>
		                     {
			                     isCallbacked = true;
			                     callback(result);
		                     } );

		while(!isCallbacked)
		{
			yield return null;
		}
	}

	static void StartActivity(AndroidJavaProxy proxy)
	{
		using (var proxyActivity = new AndroidJavaClass("com.dena.proxyactivity.ProxyActivity"))
		{
			// The callback is registered before the activity starts, so the proxy is already in
			// place when onStart arrives.
			proxyActivity.CallStatic("SetCallback", proxy);

			using (var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var mainActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using (var intent = new AndroidJavaObject("android.content.Intent"))
			using (var context = mainActivity.Call<AndroidJavaObject>("getApplicationContext"))
			{
				intent.Call<AndroidJavaObject>("setAction", intent.GetStatic<string>("ACTION_MAIN"));
				// An explicit class name on the application context makes the intent open the
				// proxy activity inside this app.
				intent.Call<AndroidJavaObject>("setClassName", context, "com.dena.proxyactivity.ProxyActivity");
				mainActivity.Call("startActivity", intent);
			}
		}
	}

	class RequestPermissionProxy : AndroidJavaProxy
	{
		const int REQUEST_CODE = 1;

		public RequestPermissionProxy() : base("com.dena.proxyactivity.IAndroidCallbacks")
		{
		}

		public Action<bool> callback;
		public string permissionName;

		/// <summary>
		/// AndroidJavaProxy routes Java interface calls to C# methods by name, so these empty
		/// handlers cover lifecycle callbacks this flow ignores.
		/// </summary>
		void onCreate(AndroidJavaObject activity, AndroidJavaObject savedInstanceState)
		{
		}

		void onDestroy(AndroidJavaObject activity)
		{
		}

		void onStart(AndroidJavaObject activity)
		{
			activity.Call("RequestPermission", permissionName, REQUEST_CODE);
		}

		void onStop(AndroidJavaObject activity)
		{
		}

		void onResume(AndroidJavaObject activity)
		{
		}

		void onPause(AndroidJavaObject activity)
		{
		}

		void onRequestPermissionsResult(AndroidJavaObject activity, int requestCode, String permissions, int grantResults)
		{
			if(requestCode == REQUEST_CODE)
			{
				// A grant code of 0 means granted; any other value, such as -1 for denied, reports
				// false.
				callback(grantResults == PERMISSION_GRANTED);
			}
			// The proxy activity finishes whatever the request code, which returns focus to the
			// Unity activity.
			activity.Call("finish");
		}

		void onActivityResult(AndroidJavaObject activity, int requestCode, int resultCode, AndroidJavaObject data)
		{
		}
	}
}
