/*
 * Tilts the object back and forth on X while spinning it on Y: X swings between 0 and length
 * degrees, and the Y angle held in rotz grows by Val per frame, scaled to a 60 fps frame.
 */
using UnityEngine;
using DG.Tweening;

public class CNFStarRotation : MonoBehaviour {
    private float rotz;
    public float Val = 1;
    float sumTime = 0;
    public float duration = 1.0f;
    public float length = 3;

    // Use this for initialization
    void Start ()  {
        rotz = 0;    
    }
    
    // Update is called once per frame
    void Update () {
        sumTime += Time.deltaTime;
        float fps60delta = 60.0f / Application.targetFrameRate;
        // One swing from 0 to length takes duration/2 seconds; with length 3 and duration 1, X
        // goes from 0 to 3 in 0.5 s.
        this.transform.localRotation = Quaternion.Euler(Mathf.PingPong(sumTime * length / duration * 2, length), rotz, 0);
        rotz += Val * fps60delta;
    }
}
