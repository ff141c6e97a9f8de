// Stand-in for uniSWF's MovieClipOverlayCameraBehaviour (not uniSWF's code): the component on a
// scene's 2D camera that holds the stage the code draws on. instance is the one on the camera named
// overlayCameraName (added to it, or to a new object of that name, if missing). Taps reach the
// stage only while enableMouse or enableTouch is on.
using pumpkin.display;
using UnityEngine;

public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	public static string overlayCameraName = "2D Camera";

	private static MovieClipOverlayCameraBehaviour sInstance;

	public bool enableMouse = true;
	public bool enableTouch = true;
	public bool enableKeyboard = true;
	public bool enableMouseOver = true;

	private Stage mStage;

	public static MovieClipOverlayCameraBehaviour instance
	{
		get
		{
			if (sInstance != null && sInstance.gameObject != null && sInstance.gameObject.name == overlayCameraName)
			{
				return sInstance;
			}
			GameObject go = GameObject.Find(overlayCameraName);
			if (go == null) { go = new GameObject(overlayCameraName); }
			sInstance = go.GetComponent<MovieClipOverlayCameraBehaviour>();
			if (sInstance == null) { sInstance = go.AddComponent<MovieClipOverlayCameraBehaviour>(); }
			return sInstance;
		}
	}

	public Stage stage
	{
		get
		{
			if (mStage == null)
			{
				mStage = new Stage();
				mStage.acceptsInput = () => this != null && enabled && (enableMouse || enableTouch);
			}
			return mStage;
		}
	}

	void OnDestroy()
	{
		if (mStage != null) { mStage.Close(); }
		if (sInstance == this) { sInstance = null; }
	}
}
