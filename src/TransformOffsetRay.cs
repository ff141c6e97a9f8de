using UnityEngine;

public class TransformOffsetRay : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Requires a scene object named BattleMainCam.
        this.transform.parent = GameObject.Find("BattleMainCam").transform;
        // Removed after 2 seconds.
        Destroy(this.gameObject, 2f);
        Destroy(this, 2f);
    }
    
    // Update is called once per frame
    void Update()
    {
        // Fixed 10 units ahead of the camera at any height, reset every frame.
        this.transform.localRotation = Quaternion.identity;
        this.transform.localPosition = new Vector3(0, 0, 10f);
        this.transform.localScale = Vector3.one;
    }
}
