/*
 * Dims and restores the world scene's lights through shared static state. Initialize records each
 * child Light's base intensity and limits it to layers 0–6; on the first call it also parents
 * clones of the active lights, limited to layer 14, under an InfinityLights object. ChangeLight
 * tweens a factor that SetIntensity multiplies into each recorded base intensity, which leaves the
 * clones unchanged. Destroy removes the clones and the records, so a later Initialize rebuilds
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

/// <summary>
/// Worldシーンのライトを管理する
/// </summary>
public static class LightsManager
{
    private const string INFINITY_LIGHTS_NAME = "InfinityLights";

    private static Dictionary<Light, float> _light;
    private static GameObject _infinityLights;
    private static float _intensity;
    private static Routine2 _tween;

    /// <summary>
    /// True from the first Initialize with non-null lights until Destroy.
    /// </summary>
    public static bool IsInitialize
    {
        get
        {
            return _infinityLights != null;
        }
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="lights">WorldSceneのLightsGameObjectを渡す</param>
    /// <param name="worldSceneTrans">WorldSceneのTransform</param>
    public static void Initialize(GameObject lights, Transform worldSceneTrans)
    {
        // The factor is reset even when lights is null, and in that case the records stay as they
        // were.
        _intensity = 1;

        if (lights == null) return;
        RemindLightsInfo(lights.transform);

        if (!IsInitialize)
        {
            CreateInfinityLights(worldSceneTrans);
        }
    }

    /// <summary>
    /// 削除する
    /// </summary>
    public static void Destroy()
    {
        Object.Destroy(_infinityLights);
        _infinityLights = null;
        _light = null;
    }

    /// <summary>
    /// ライトの情報を控える
    /// </summary>
    /// <param name="lightsTrans"></param>
    private static void RemindLightsInfo(Transform lightsTrans)
    {
        // Only direct children are scanned. Each light's intensity at this moment becomes the base
        // that factor 1 restores.
        _light = new Dictionary<Light, float>();

        foreach (Transform trans in lightsTrans)
        {
            Light lightComp = trans.gameObject.GetComponent<Light>();
            if (lightComp == null) continue;
            // 見えなくする
            lightComp.cullingMask = 1 + 2 + 4 + 8 + 16 + 32 + 64; // 0000 0000 0111 1111

            _light[lightComp] = lightComp.intensity;
        }
    }

    /// <summary>
    /// WorldSceneのライトを無限遠におく
    /// ライトObjectを複製して、明るさを変える。
    /// </summary>
    /// <param name="worldSceneTrans"></param>
    private static void CreateInfinityLights(Transform worldSceneTrans)
    {
        _infinityLights = new GameObject(INFINITY_LIGHTS_NAME);
        _infinityLights.transform.parent = worldSceneTrans;
        // Only active lights are cloned. Each clone first copies the 127 mask set above, then gets
        // 16384 (1<<14). ToList creates every clone before any is reparented.
        _light.Keys
            .Where(l => l.gameObject.activeSelf) // 非アクティブはスキップする
            .Select(l =>
            {
                return Object.Instantiate(l.gameObject);
            })
            .ToList()
            .ForEach(copied =>
            {
                copied.transform.parent = _infinityLights.transform;
                copied.GetComponent<Light>().cullingMask = 16384; // 0100 0000 0000 0000 見えるようにする
            });
    }

    /// <summary>
    /// ライトの明るさを設定する
    /// 
    /// 記録したライトColorのIntensityを反映する
    /// </summary>
    /// <param name="value"></param>
    private static void SetIntensity(float value)
    {
        if (_light == null) return;
        // Skips when ReversidUtils.IsEqualsDouble reports no change, so repeated tween values
        // leave the lights untouched.
        if (ReversidUtils.IsEqualsDouble(value, _intensity)) return;

        _intensity = value;

        foreach (KeyValuePair<Light, float> each in _light)
        {
            // For example, a base of 2.0 at factor 0.1 gives 0.2.
            each.Key.intensity = value * each.Value;
        }
    }

    /// <summary>
    /// ライトを元に戻す コルーチンでやる
    /// </summary>
    /// <returns>The to revert.</returns>
    public static IEnumerator Revert()
    {
        return ChangeLight(1f, 0.3f);
    }

    public static IEnumerator ToDark()
    {
        return ChangeLight(0.1f, 0.5f);
    }

    public static IEnumerator ChangeLight(float dest, float time)
    {
        // 十分：もう今と同じ値なら終了
        if (_intensity == dest)
        {
            // Uses an exact float comparison. When the factor is already at the target, a running
            // tween is left alone and Routine2.Empty() is returned.
            return Routine2.Empty();
        }

        // 中断：前に実行したトゥイーンを止める
        if (_tween != null)
        {
            // Stopping the previous tween keeps two tweens from writing the intensity at once.
            _tween.Stop();
        }

        // 作成
        _tween = Tween
            .Create(_intensity, dest, time, 0f, Easing.easeInOutExpo)
            .OnUpdate(SetIntensity)
            .ToRoutine();
        // The tween starts from the current _intensity, so an interrupted change continues from
        // where it stopped. Revert targets 1 over 0.3, and ToDark targets 0.1 over 0.5.
        return _tween;
    }
}
