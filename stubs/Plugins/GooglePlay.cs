// Stand-in for the Android Native plugin's Google Play services (not its code): SA_Singleton, GooglePlayConnection,
// GooglePlayConnectionResult and GooglePlayManager as the game calls them. There are no Play services here: the
// player is never signed in; connect() reports a failed connection and the state stays disconnected.
using System;
using UnityEngine;

// A component that exists once: made on its own GameObject (kept across scenes) the first time it is asked for.
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T sInstance;
    private static bool sDestroyed;

    public static T instance
    {
        get
        {
            if (sInstance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<T>();
                sDestroyed = false;
            }
            return sInstance;
        }
    }

    // True once the instance's object was destroyed (e.g. while the program quits).
    public static bool IsDestroyed
    {
        get { return sDestroyed; }
    }

    protected virtual void OnDestroy()
    {
        if (sInstance == (object)this)
        {
            sInstance = null;
            sDestroyed = true;
        }
    }
}

// The connection states (the same as src/GPConnectionState.cs, the plugin's enum that landed in src/;
// GooglePlayConnection.state needs it here, below src/).
public enum GPConnectionState
{
    STATE_UNCONFIGURED = 0,
    STATE_DISCONNECTED = 1,
    STATE_CONNECTING = 2,
    STATE_CONNECTED = 3
}

public class GooglePlayConnectionResult
{
    public GooglePlayConnectionResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }

    public bool IsSuccess { get; private set; }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected = delegate { };
    public static event Action ActionPlayerDisconnected = delegate { };
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

    private static GPConnectionState sState = GPConnectionState.STATE_DISCONNECTED;

    public static GPConnectionState state
    {
        get { return sState; }
    }

    // Signing in to Play services: no account can sign in here, so the attempt fails at once.
    public void connect()
    {
        sState = GPConnectionState.STATE_DISCONNECTED;
        ActionConnectionResultReceived(new GooglePlayConnectionResult(false));
    }
}

// Achievements: only reachable when connected, which never happens here, so these do nothing.
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public void ShowAchievementsUI()
    {
    }

    public void UnlockAchievement(string achievementName)
    {
    }

    public void ResetAllAchievements()
    {
    }
}
