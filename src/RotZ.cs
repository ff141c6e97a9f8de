using UnityEngine;

public class RotZ : MonoBehaviour {
    private float rotz;
    public float Val = 1;

    // Use this for initialization
    void Start ()  {
        rotz = 0;    
    }
    
    // Update is called once per frame
    void Update () {
        // At targetFrameRate 30 each frame adds 2 * Val.
        float fps60delta = 60.0f / Application.targetFrameRate;
        // Writes an absolute rotation, replacing X and Y with 0.
        this.transform.localRotation = Quaternion.Euler(0, 0, rotz);
        rotz += Val * fps60delta; 
    } 
}
