/*
 * Pulses this object's material _Shininess between maxShiness and minShiness along a cosine,
 * advancing the phase by speed each frame. Reset returns it to maxShiness and disables the
 * component, so Update does not run until the component is enabled again.
 */
using UnityEngine;

public class TribeCellBlink : MonoBehaviour
{
    public float        speed                   = 0.05f;
    public float        maxShiness              = 0.05f;
    public float        minShiness;

    Material            mat;
    float               t;
    float               n;
    float               diffShiness;

    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so the pulse does not
        // change other renderers sharing the original.
        mat = this.GetComponent<Renderer>().material;
        Reset();
    }

    void Update()
    {
        // At t = 0 the cosine gives n = 1, the maximum, so a pulse starts from the value Reset
        // left.
        n = (Mathf.Cos(t) + 1) * 0.5f;
        diffShiness = maxShiness - minShiness;
        mat.SetFloat("_Shininess", n * diffShiness + minShiness);
        t += speed;
    }

    void OnDestroy()
    {
        Destroy(this.gameObject);
    }

    public void Reset()
    {
        t = 0;
        if (mat != null) mat.SetFloat("_Shininess", maxShiness);
        this.enabled = false;
    }
}
