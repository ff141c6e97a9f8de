/*
 * Attaches the object to the main camera with no rotation and unit scale, then each frame places
 * it 19 or 8 units ahead on the camera's local Z by the camera's height. Object and script are
 * destroyed after two seconds.
 */
using pumpkin.display;
using UnityEngine;

/// <summary>
/// CRS専用
/// </summary>

public class CRSTransformOffsetRay : MonoBehaviour
{
    private static readonly Vector3 upPosition = new Vector3(0, 0, 19);
    private static readonly Vector3 downPosition = new Vector3(0, 0, 8);

    private Camera _parent;

    // Use this for initialization
    void Start()
    {
        _parent = Camera.main;
        transform.parent = _parent.transform;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        Destroy(gameObject, 2f);
        Destroy(this, 2f);
    }
    
    // Update is called once per frame
    void Update()
    {
        // A camera at y 25 gives upPosition; at y 20 or below, downPosition.
        transform.localPosition = (_parent.transform.position.y > 20f) ? upPosition : downPosition;
    }
}
