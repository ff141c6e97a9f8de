/*
 * Moves a single-particle effect from begin to end. Awake places it at begin; Start stops and
 * clears the particle system, emits one particle and hides the renderer. The Exec coroutine waits
 * Delay seconds, plays and shows the effect, then moves it on an exponential ease-in-out over
 * Duration seconds. The three static ease functions map a 0–1 value to a point between start and
 * end.
 */
using EvdeMex.App.ReversiD.Battles.Presentations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class Move : MonoBehaviour
{
    // 始点・終点
    public Vector3 begin;
    public Vector3 end;
    public float Delay;
    public float Duration;

    // 演出に使うスクリプト類
    private ParticleSystem particle;

    void Awake()
    {
        // Uses begin as it stands at Awake; a later value only applies once Exec starts moving.
        this.transform.localPosition = begin;
    }

    void Start()
    {
        particle = GetComponent<ParticleSystem>();

        //エフェクトインスタンスの初期設定
        particle.Stop();
        particle.Clear();
        particle.Emit(1);

        // エフェクトを表示しない
        GetComponent<Renderer>().enabled = false;

        StartCoroutine(Exec());
    }

    private IEnumerator Exec()
    {
        // Stops at once if Start found no ParticleSystem.
        if (this.particle == null)
        {
            yield break;
        }

        // タイミングを遅らせる
        yield return new WaitForSeconds(Delay);

        // エフェクト再生、表示
        particle.Play();
        GetComponent<Renderer>().enabled = true;

        // エフェクト移動
        float time = 0.0f;
        while (time < Duration)
        {
            time += Time.deltaTime;
            // The last step can pass a value slightly above 1; the ease then returns just under 1
            // (0.9995 at exactly 1), so the object ends a tiny fraction short of end.
            transform.localPosition = Vector3.Lerp(begin, end, easeInOutExpo(0, 1, time / Duration));
            yield return null;
        }
    }

    public static float easeInExpo(float start, float end, float value)
    {
        // end becomes the span, so each result is start plus a share of the distance.
        end -= start;
        // Value 0 gives start plus 2^-10 of the span; value 1 gives end.
        return end * Mathf.Pow(2, 10 * (value / 1 - 1)) + start;
    }

    public static float easeOutExpo(float start, float end, float value)
    {
        end -= start;
        // Value 0 gives start; value 1 gives start plus (1 - 2^-10) of the span.
        return end * (-Mathf.Pow(2, -10 * value / 1) + 1) + start;
    }

    public static float easeInOutExpo(float start, float end, float value)
    {
        // Doubling splits the range at 0.5 into an ease-in up to halfway and an ease-out from
        // halfway; value 0.25 becomes 0.5, giving 0.5 × 2^-5 ≈ 0.0156.
        value /= .5f;
        end -= start;
        if (value < 1)
        {
            return end * .5f * Mathf.Pow(2, 10 * (value - 1)) + start;
        }
        value--;
        return end * 0.5f * (-Mathf.Pow(2, -10 * value) + 2) + start;
    }
}
