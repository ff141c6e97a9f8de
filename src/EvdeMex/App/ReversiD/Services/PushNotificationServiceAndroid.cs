/*
 * Bridges the GoogleCloudMessaging plugin to the base class. The constructor subscribes to the
 * manager's registration and notification events, and Destroy removes the same three handlers so
 * the manager stops calling this instance. Register stores the callbacks through the base before
 * asking the plugin to register, so the result event finds them in place. A notification is
 * flagged as a launch notification when it arrives while the window opened by
 * CheckLaunchNotification is still open.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Services
{

public class PushNotificationServiceAndroid : AbstractPushNotificationService
{
	private const string PRODUCT_ID = "YOUR_GCM_SENDER_ID";  //SENDER_ID

	private bool mCheckingLaunchNotification = false;

	//============================================================
	// ctor
	
	public PushNotificationServiceAndroid()
	{
		GoogleCloudMessagingManager.registrationSucceededEvent += OnRegisterSuccess;
		GoogleCloudMessagingManager.registrationFailedEvent += OnRegisterFailure;
		GoogleCloudMessagingManager.notificationReceivedEvent += OnRemoteNotificationReceived;
	}

	//============================================================
	// IPushNotificationService
	
	public override void Register(Action<string> successCallback, Action<string> failureCallback)
	{
		base.Register(successCallback, failureCallback);
		
		GoogleCloudMessaging.register(PRODUCT_ID);
	}

	public override void UnRegister()
	{
		base.UnRegister();
		
		GoogleCloudMessaging.unRegister();
	}

	public override void RemoveAll()
	{
		GoogleCloudMessaging.cancelAll();
	}

	public override void Destroy()
	{
		base.Destroy();
		
		GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegisterSuccess;
		GoogleCloudMessagingManager.registrationFailedEvent -= OnRegisterFailure;
		GoogleCloudMessagingManager.notificationReceivedEvent -= OnRemoteNotificationReceived;
	}
	
	public override void CheckLaunchNotification()
	{
		mCheckingLaunchNotification = true;
		
		GoogleCloudMessaging.checkForNotifications();
		
		// The window closes when the Timer callback runs; notifications after that count as
		// ordinary arrivals.
		Timer.SetTimeout(500f, () => { mCheckingLaunchNotification = false; }, null);
	}
	
	public override bool AllowedBySettingApp
	{
		get { return true; }
	}
	
	//============================================================
	// private
	
	private void OnRemoteNotificationReceived(Dictionary<string, object> notification)
	{
		OnReceiveNotification(notification, mCheckingLaunchNotification);
	}
}

}
