/*
 * Spins the object about its local Y axis at angularVelocity degrees per second, independent of
 * frame rate.
 */
using UnityEngine;

/// <summary>
/// オブジェクトの中心で指定したアニメーション速度で回転する
/// </summary>

public class OrbitalRotation : MonoBehaviour
{
    public float angularVelocity = 45;

    void Update()
    {
        transform.Rotate(0, angularVelocity * Time.deltaTime, 0);
    }
}
