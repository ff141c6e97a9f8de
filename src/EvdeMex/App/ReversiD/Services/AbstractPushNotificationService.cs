/*
 * Keeps the callbacks that a platform push service reports to, so subclasses only start the
 * platform work and then call the protected On* methods. Register stores the success and failure
 * callbacks. Whichever of OnRegisterSuccess or OnRegisterFailure runs first calls its callback and
 * clears both, so each Register call gets at most one result. Notifications go to the callback set
 * through SetReceivedCallback. That callback survives registration results and is dropped only by
 * UnRegister or Destroy.
 */
using System.Collections;

namespace EvdeMex.App.ReversiD.Services
{
	public abstract class AbstractPushNotificationService : IPushNotificationService
	{
		protected System.Action<string> mRegisterSuccessCallback = null;
		protected System.Action<string> mRegisterFailureCallback = null;
		protected System.Action<IDictionary, bool> mReceiveNotificationCallback = null;
		/// <summary>
		/// True from Register until a success or failure report clears it.
		/// </summary>
		protected bool mIsStartingRegistration = false;

		public int BadgeCount
		{
			get{ return 0; }
			set{}
		}
		public string PushToken { get; protected set; }

		public virtual bool AllowedBySettingApp
		{
			get { return true; }
		}

		public void SetReceivedCallback(System.Action<IDictionary, bool> receivedCallback)
		{
			mReceiveNotificationCallback = receivedCallback;
		}

		public virtual void Register(System.Action<string> successCallback, System.Action<string> failureCallback)
		{
			mRegisterSuccessCallback = successCallback;
			mRegisterFailureCallback = failureCallback;
			mIsStartingRegistration = true;
		}

		public virtual void UnRegister()
		{
			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;
			mReceiveNotificationCallback = null;
		}

		public virtual void RemoveAll()
		{
		}

		public virtual void Destroy()
		{
			UnRegister();
		}
		
		public virtual void CheckDenyPermissionInAlertByUser()
		{
		}

		public virtual void CheckLaunchNotification() {}

		/// <summary>
		/// The token is stored before the callback runs, so the callback can already read
		/// PushToken.
		/// </summary>
		protected void OnRegisterSuccess(string pushToken)
		{
			PushToken = pushToken;
			
			if (mRegisterSuccessCallback != null)
			{
				mRegisterSuccessCallback(pushToken);
			}
			
			BadgeCount = -1;
			
			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;
			mIsStartingRegistration = false;
		}
		
		protected void OnRegisterFailure(string errorMessage)
		{
			if (mRegisterFailureCallback != null)
			{
				mRegisterFailureCallback(errorMessage);
			}
			
			mRegisterSuccessCallback = null;
			mRegisterFailureCallback = null;
			mIsStartingRegistration = false;
		}
		
		protected void OnReceiveNotification(IDictionary notification, bool atLaunch)
		{
			if (mReceiveNotificationCallback != null)
			{
				mReceiveNotificationCallback(notification, atLaunch);
			}
		}
	}
}
