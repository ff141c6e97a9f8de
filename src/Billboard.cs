using UnityEngine;

public class Billboard : MonoBehaviour
{
	public Vector3 Offset = new Vector3 (0, -5, 0); // The offset used by the game

	void Update ()
	{
		// Faces a point offset from the main camera each frame rather than the camera itself; this
		// needs a camera tagged main.
		Vector3 newPosition = Camera.main.transform.position + Offset; // Positions the camera + the offset 
		transform.LookAt (newPosition); // The text will now look at the position of the camera + offset.
	}
}
