using UnityEngine;

/// <summary>
/// Dolly zoom on the camera it is added to: after the delay, the field of view moves to the
/// wanted one (by speed of the remaining difference a frame) while the camera moves along its
/// line of sight so that the target keeps its size on screen: the width seen at the target's
/// distance, 2 * distance * tan(fov / 2), stays what it was when Exec was called.
/// </summary>
public class DollyZoom : MonoBehaviour
{
    public Vector3 Target;

    private Camera mCamera;
    private float mToFov;
    private float mDelay;
    private float mSpeed;
    private float mWidth;
    private bool mRunning;

    public void Exec(float fov, float delay, float speed)
    {
        mCamera = GetComponent<Camera>();
        if (mCamera == null)
        {
            return;
        }
        mToFov = fov;
        mDelay = delay;
        mSpeed = speed;
        float distance = Vector3.Distance(transform.position, Target);
        mWidth = 2f * distance * Mathf.Tan(mCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        mRunning = true;
    }

    private void Update()
    {
        if (!mRunning)
        {
            return;
        }
        if (mDelay > 0f)
        {
            mDelay -= Time.deltaTime;
            return;
        }

        float fov = Mathf.Lerp(mCamera.fieldOfView, mToFov, mSpeed);
        if (Mathf.Abs(fov - mToFov) < 0.01f)
        {
            fov = mToFov;
            mRunning = false;
        }
        mCamera.fieldOfView = fov;

        float distance = mWidth / (2f * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad));
        Vector3 direction = (transform.position - Target).normalized;
        transform.position = Target + direction * distance;
    }
}
