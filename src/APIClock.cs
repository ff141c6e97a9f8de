/*
 * Keeps a single process-wide clock that starts from server time and runs on locally. A static
 * constructor creates a hidden GameObject that carries the one APIClock. Its Awake starts a
 * coroutine that adds INTERVAL to Now once per second and raises TickEvent with the new value.
 * ChangeLastServerTime resets both the server time and Now, and ticking carries on from there.
 * IsInSession checks a from/to window against Now.
 */
using System;
using System.Collections;
using UnityEngine;

// APIClock 
public sealed class APIClock : MonoBehaviour
{
  public const string GAME_OBJECT_NAME = "_APIClock_";
  public const double INTERVAL = 1000.0f;

  public event EventHandler<APIClockEventArgs> TickEvent = delegate{};

  // 外部から使用しない
  static APIClock()
  {
    // Any exception while creating the object is swallowed and Instance stays null, so code
    // reading Instance can get null.
    try {
      Instance = (new GameObject(GAME_OBJECT_NAME)).AddComponent<APIClock>();
    } catch (Exception) { }
  }

  /// <summary>
  /// インスタンス
  /// </summary>
  /// <value>The instance.</value>
  public static APIClock Instance { get; private set; }

  /// <summary>
  /// Both ends are inclusive, and a negative to means the window has no end. Example: from 100 and
  /// to -1 pass for now 100 or 5000, but not for 99.
  /// </summary>
  public static bool IsInSession(double from, double to, double now)
  {
    if (to < 0) {
      return from <= now;
    }
    return from <= now && to >= now;
  }

  /// <summary>
  /// サーバーから受け取った最新の時間
  /// </summary>
  /// <value>The last server time.</value>
  public double LastServerTime { get; private set; }
  
  /// <summary>
  /// LastServerTimeを元にした現在時刻
  /// </summary>
  /// <value>The now.</value>
  public double Now { get; private set; }

  /// <summary>
  /// Awake this instance.
  /// </summary>
  private void Awake()
  {
    // Keeps the clock object alive across scene loads, so Now and the tick loop survive them.
    DontDestroyOnLoad(this);
    StartCoroutine(Tick());
  }

  /// <summary>
  /// Applications the quit.
  /// </summary>
  private void OnApplicationQuit()
  {
    Destroy(this.gameObject);
    Destroy(this);
  }

  /// <summary>
  /// セッションの期間中であればtrueを返す
  /// </summary>
  /// <returns><c>true</c> if in session start time, otherwise <c>false</c>.</returns>
  public bool IsInSession(double from, double to)
  {
    return IsInSession(from, to, Now);
  }
    
  /// <summary>
  /// 時刻を変更する.
  /// </summary>
  public void ChangeLastServerTime(double newValue)
  {
    LastServerTime = newValue;
    Now = newValue;
  }
  
  /// <summary>
  /// 毎秒呼ばれるイベントを登録する
  /// </summary>
  /// <param name="action">Action.</param>
  public void RegisterTickEvent(EventHandler<APIClockEventArgs> action)
  {
    // Removing the handler first means registering the same handler twice still calls it only once
    // per tick.
    UnregisterTickEvent(action);
    TickEvent += action;
  }
  
  /// <summary>
  /// 登録した毎秒イベントを解除する
  /// </summary>
  /// <param name="action">Action.</param>
  public void UnregisterTickEvent( EventHandler<APIClockEventArgs> action )
  {
    TickEvent -= action;
  }
  
  /// <summary>
  /// 時間を進めていくためのイベントループ
  /// </summary>
  /// <returns>The tick.</returns>
  private IEnumerator Tick()
  {
    WaitForSeconds waitOneSec = new WaitForSeconds(1.0f);
    // One args object is reused for every tick, so a handler that keeps it will see its Now change
    // later.
    APIClockEventArgs now = new APIClockEventArgs(Now);
    while (true) {
      yield return waitOneSec;
      // Now grows by 1000 for each one-second wait, and WaitForSeconds follows Unity's scaled
      // time.
      Now = Now + INTERVAL;
      now.SetNow(Now);
      TickEvent(this, now);
    }
  }
}
