/*
 * Holds general Unity helpers: platform and device-type strings, screen and world coordinate
 * conversion, layer assignment over GameObject hierarchies, child enumeration, particle creation
 * and delayed actions. The coroutine helpers start and stop everything on a single CoroutineEngine
 * object. The class's static constructor creates that object, which is kept across scene loads. So
 * a coroutine started here can be stopped here, whichever object asked for it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// 汎用的に使用するUtils
/// </summary>
public static class UnityUtils
{
    /// <summary>
    /// APIでやり取りするのに必要なOSタイプ文字列
    /// </summary>
    public static string OSTypeString
    {
        get
        {
            // Any platform other than iPhone or Android, not just the two editors, reports editor.
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                    return "editor"; ;
                case RuntimePlatform.IPhonePlayer:
                    return "ios";
                case RuntimePlatform.Android:
                    return "android";
            }
            return "editor";
        }
    }

    /// <summary>
    /// GPUによって画像のサフィックスを変更
    /// </summary>
    public static string TextureTypeSuffixByGPU
    {
        get
        {
            // @ref http://answers.unity3d.com/questions/651142/android-device-graphicsdevicename-detection.html
            // Adreno、Imageon
            if (Application.platform == RuntimePlatform.Android
                && Regex.IsMatch(SystemInfo.graphicsDeviceName, "(Adreno|Imageon)"))
            {
                // The enum value prints as its name, so the suffix is _ATC_RGBA8; every other
                // device gets an empty suffix.
                return "_" + UnityEngine.TextureFormat.ATC_RGBA8;
            }

            return string.Empty;
        }
    }



    public static bool IsTablet
    {
        get
        {
            string type = UnityUtils.OSTypeStringForChara;
            // True for the tablet strings from OSTypeStringForChara, which it chooses by screen
            // aspect ratio.
            if (type == "ipad" || type == "android_tablet" || type == "editor_tablet")
            {
                return true;
            }
            return false;
        }
    }
    public static string OSTypeStringForChara
    {
        get
        {
            // Height over width; on Android and in the editor a ratio below 1.5 counts as a
            // tablet. A screen 1536 wide and 2048 high (1.33) is a tablet, while 1080 by 1920
            // (1.78) is not. iPhone always reports ios.
            float _aspect = ((float)Screen.height / Screen.width);
            switch (UnityEngine.Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                    if (_aspect < 1.5f)
                    { return "editor_tablet"; }
                    else
                    { return "editor"; }
                case RuntimePlatform.IPhonePlayer:
                    return "ios";
                case RuntimePlatform.Android:
                    if (_aspect < 1.5f)
                    { return "android_tablet"; }
                    else
                    { return "android"; }
            }
            return "editor";
        }
    }
    #region method

    /// <summary>
    /// コルーチンで呼び出しているIEnumeratorを止める
    /// </summary>
    /// <param name="f"></param>
    public static void StopCoroutine(IEnumerator f)
    {
        if (null == f)
        {
            return;
        }

        // Only coroutines run on CoroutineEngine can be stopped this way; null is ignored.
        CoroutineEngine.Instance.StopCoroutine(f);
    }

    /// <summary>
    /// コルーチンで呼び出しているfを止める
    /// </summary>
    /// <param name="f"></param>
    public static void StopCoroutine(Coroutine f)
    {
        if (null == f)
        {
            return;
        }

        CoroutineEngine.Instance.StopCoroutine(f);
    }

    /// <summary>
    /// コルーチンで呼び出している全てのIEnumeratorを止める
    /// </summary>
    public static void StopCoroutineAll()
    {
        // Stops every coroutine started through these helpers, whoever started it.
        CoroutineEngine.Instance.StopAllCoroutines();
    }

    /// <summary>
    /// コルーチンを開始する
    /// </summary>
    /// <param name="f"></param>
    public static Coroutine StartCoroutine(IEnumerator f)
    {
        return CoroutineEngine.Instance.StartCoroutine(f);
    }
    public static Coroutine StartCoroutine(WWW www)
    {
        // Wrapping lets Unity wait on the WWW as a value yielded inside a coroutine.
        return StartCoroutine(WrapWWW(www));
    }
    static IEnumerator WrapWWW(object www)
    {
        yield return www;
    }
    /// <summary>
    /// コルーチンを開始する
    /// </summary>
    /// <param name="func"></param>
    public static Coroutine StartCoroutine(Func<IEnumerator> func)
    {
        // func is invoked here, at once, to produce the enumerator.
        return CoroutineEngine.Instance.StartCoroutine(func());
    }

    /// <summary>
    /// ワールド座標をスクリーン座標に変換する
    /// </summary>
    /// <param name="world"></param>
    /// <param name="cam"></param>
    /// <returns></returns>
    public static Vector2 WorldToScreen(Vector3 world, Camera cam = null)
    {
        Camera camera = cam ?? Camera.main;
        if (camera == null)
        {
            return Vector2.zero;
        }

        Vector2 screen = camera.WorldToScreenPoint(world);
        // Unity's screen origin is bottom-left, and the flip makes y count down from the top: with
        // a pixelHeight of 1080, a y of 1000 becomes 80.
        screen.y = camera.pixelHeight - screen.y;

        return screen;
    }

    /// <summary>
    /// スクリーン座標をワールド座標に変換する
    /// </summary>
    /// <param name="screen"></param>
    /// <param name="cam"></param>
    /// <returns></returns>
    public static Vector3 ScreenToWorld(Vector2 screen, Camera cam = null)
    {
        Camera camera = cam ?? Camera.main;

        //unityへの座標にできるだけ合わせる
        screen.y = camera.pixelHeight - screen.y;

        // y is flipped back from the top-left origin before converting, and the depth passed is
        // the camera's distance from the world origin.
        return camera.ScreenToWorldPoint(new UnityEngine.Vector3(screen.x, screen.y, camera.transform.position.magnitude));
    }

    /// <summary>
    /// GameObjectとその子供にレイヤをセットする
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layer"></param>
    public static void SetLayer(GameObject obj, int layer)
    {
        obj.layer = layer;
        // The Transform overload handles the descendants.
        SetLayer(obj.transform, layer);
    }

    /// <summary>
    /// t以下にあるGameObjectにレイヤをセットする
    /// </summary>
    /// <param name="t"></param>
    /// <param name="layer"></param>
    public static void SetLayer(Transform t, int layer)
    {
        foreach (Transform c in t)
        {
            c.gameObject.layer = layer;

            // A child that has children goes back through the GameObject overload, which sets that
            // child again and recurses one level deeper.
            if (c.childCount > 0)
            {
                SetLayer(c.gameObject, layer);
            }
        }
    }

    /// <summary>
    /// 対象プラットフォームかどうか(iPhone or Android)
    /// </summary>
    public static bool IsApplicationTargetDevice
    {
        get
        {
            return IsIPhone || IsAndroid;
        }
    }

    /// <summary>
    /// iPhoneで動作しているかどうか
    /// </summary>
    public static bool IsIPhone
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    /// <summary>
    /// Androidで動作しているかどうか
    /// </summary>
    public static bool IsAndroid
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    /// <summary>
    /// 子供を走査する。直下しか調べないので再帰的な走査は呼び出し側で行う
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static IEnumerable<GameObject> GetChildren(GameObject go)
    {
        return new Iterator<GameObject>(IterateChildren(go));
    }

    /// <summary>
    /// childCount is read on each step, so changes made while iterating shift where it ends.
    /// </summary>
    static IEnumerator<GameObject> IterateChildren(GameObject go)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            yield return t.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// 一度だけ再生するParticleのPrefabを生成する
    /// </summary>
    /// <param name="original">Particleを含んだPrefab Memo/1-14プレハブで管理するのが軽い</param>
    /// <param name="layer">レイヤー</param>
    /// <returns></returns>
    public static GameObject CreateParticle(GameObject original, int layer, float lifeTime = 0f)
    {
        GameObject obj = UnityEngine.Object.Instantiate(original);
        // A LifeTime component is attached only for a positive lifeTime.
        if (lifeTime > 0f)
        {
            LifeTime lt = obj.AddComponent<LifeTime>();
            lt.Time = lifeTime;
        }
        // The layer is applied to the clone and all its descendants.
        SetLayer(obj, layer);

        return obj;
    }

    /// <summary>
    /// DelayedActionを作る
    /// メモ:StartIECoroutineで実行することを想定。
    /// </summary> 
    /// <returns></returns>
    public static IEnumerator DelayedAction(float delay, Action action)
    {
        // A zero or negative delay still waits one frame before action runs.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }

        // A null action throws here, after the wait.
        action();
    }


    #endregion
}

/// <summary>
/// コルーチンを実行するためのエンジン
/// </summary>
class CoroutineEngine : MonoBehaviour
{
    static private CoroutineEngine instance;
    static CoroutineEngine()
    {
        // Created in the static constructor, so the _coroutineEngine_ object appears the first
        // time the class is used.
        instance = new GameObject("_coroutineEngine_").AddComponent<CoroutineEngine>();
    }
    public static CoroutineEngine Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // Keeps the engine and its coroutines alive across scene loads.
        DontDestroyOnLoad(this);
    }
    void OnApplicationQuit()
    {
        UnityEngine.Object.Destroy(gameObject);
        Destroy(this);
    }
}
