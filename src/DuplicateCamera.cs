using UnityEngine;

/// <summary>
/// Copies the target camera's position, rotation and field of view every frame so both render the
/// same view. Target must be set, or Update throws.
/// </summary>
public class DuplicateCamera : MonoBehaviour
{
    public Camera Target;

	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Looked up every frame; the object must have a Camera component.
        var camera = GetComponent<Camera>();

        camera.transform.position = Target.transform.position;
        camera.transform.rotation = Target.transform.rotation;
        camera.fieldOfView = Target.fieldOfView;
    }
}
