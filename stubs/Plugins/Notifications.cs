// Stand-in for the Android Native plugin's local notifications and the Google Cloud Messaging push plugin (not their
// code). Local notifications are kept in a table (id -> when and what) and cancelled from it; no device shows them.
// There is no push service here: registering fails with SERVICE_NOT_AVAILABLE and no notification arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    private class Scheduled
    {
        public string Title;
        public string Message;
        public DateTime FireDate;
    }

    private readonly Dictionary<int, Scheduled> mScheduled = new Dictionary<int, Scheduled>();
    private int mLastId;

    // Returns the id the notification can be cancelled with.
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        int id = ++mLastId;
        mScheduled[id] = new Scheduled { Title = title, Message = message, FireDate = DateTime.Now.AddSeconds(seconds) };
        return id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true)
    {
        mScheduled.Remove(id);
    }

    public void CancelAllLocalNotifications()
    {
        mScheduled.Clear();
    }
}

public static class GoogleCloudMessagingManager
{
    public static event Action<string> registrationSucceededEvent;
    public static event Action<string> registrationFailedEvent;
    public static event Action<Dictionary<string, object>> notificationReceivedEvent;

    internal static void RaiseRegistrationFailed(string error)
    {
        var handler = registrationFailedEvent;
        if (handler != null) handler(error);
    }
}

public static class GoogleCloudMessaging
{
    public static void register(string senderId)
    {
        GoogleCloudMessagingManager.RaiseRegistrationFailed("SERVICE_NOT_AVAILABLE");
    }

    public static void unRegister()
    {
    }

    public static void cancelAll()
    {
    }

    // Looks for a notification the app was launched from: none here.
    public static void checkForNotifications()
    {
    }
}
