/*
 * Parents the object to the battle camera and each frame resets its local rotation and scale,
 * placing it 18 units ahead when the camera is above height 20 and 9.86 otherwise. Object and
 * script are removed after two seconds.
 */
using UnityEngine;

/// <summary>
/// DSCL専用
/// </summary>

public class DSCLTransformOffsetRay : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        this.transform.parent = GameObject.Find("BattleMainCam").transform;
        Destroy(this.gameObject, 2f);
        Destroy(this, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.localRotation = Quaternion.identity;
        if (this.transform.parent.transform.position.y > 20f)
        {
            this.transform.localPosition = new Vector3(0, 0, 18f);
        }
        else
        {
            this.transform.localPosition = new Vector3(0, 0, 9.86f);
        }
        this.transform.localScale = Vector3.one;
    }
}
