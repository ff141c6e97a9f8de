/*
 * Scrolls the particle renderer's texture vertically: each LateUpdate maps the particle system's
 * playback time to a Y offset between begin and end and writes it to the material.
 */
using UnityEngine;

public class BarrierAnim : MonoBehaviour
{
    private const float loopTime = 2.0f;


    // 始めの座標
    const float begin = -0.31621f;
    // 終わりの座標
    const float end = 0.7241979f;

    private ParticleSystem psys;
    private Material mat;

    Vector2 offset = new Vector2();

    void Start()
    {
        this.psys = this.gameObject.GetComponent<ParticleSystem>();
        var renderer = this.gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>();
        this.mat = renderer.material;
    }

    void LateUpdate()
    {
        // After 0.66 s of playback the offset stays at end; for example, time 0.33 gives current
        // 0.5 and offset.y of about 0.204.
        var current = psys.time / 0.66f ;
        if (current >= 1.0f)
        {
            offset.y = end;
        }
        else
        {
            offset.y = Mathf.Lerp(begin, end, current);
        }

        mat.mainTextureOffset = offset;
    }
}
