using UnityEngine;

public class RotY : MonoBehaviour {
    private float roty;
    public float Val = 1;
    public float rotX = 270;

    // Use this for initialization
    void Start ()  {
        // The Y angle starts at 0, while X stays at rotX.
        roty = 0;    
    }
    
    // Update is called once per frame
    void Update () {
        float fps60delta = 60.0f / Application.targetFrameRate;
        // Sets an absolute rotation each frame, replacing any other rotation on this transform.
        this.transform.localRotation = Quaternion.Euler(rotX, roty, 0);
        roty += Val * fps60delta; 
    }
}
