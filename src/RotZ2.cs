using UnityEngine;

public class RotZ2 : MonoBehaviour {
    private float rotz;

    /// <summary>
    /// Not shown in the Inspector; Awake resets it to 1, so set it after Awake.
    /// </summary>
    public float Val { get; set; }

    // Use this for initialization
    void Awake ()  {
        rotz = 0;
        Val = 1;
    }
    
    // Update is called once per frame
    void Update () {
        // At targetFrameRate 30 each frame adds 2 * Val.
        float fps60delta = 60.0f / Application.targetFrameRate;
        this.transform.localRotation = Quaternion.Euler(0, 0, rotz);
        rotz += Val * fps60delta;
    }
    
}
