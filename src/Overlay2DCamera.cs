/*
 * Owns the camera and stage that show 2D movie clips, and splits the stage into a content layer
 * with an overlay layer above it. Awake publishes the camera and stage statically and adds both
 * layers; Start tries again when the stage was not ready in Awake. AddToDisplayList puts objects
 * on a chosen layer, and ShadeStage fades a dark clip on the overlay layer with a tween that it
 * returns as a routine.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

//---------------------------------
// MovieClipを表示するカメラ
//---------------------------------
public class Overlay2DCamera : MonoBehaviour
{
	public static Camera OVL2DCam { get; private set; }
	public static Stage Stage { get; private set; }

	private static DisplayObjectContainer _overlay;
	private static DisplayObjectContainer _content;
	private static MovieClip black;
	private static Routine2 shadeTween;

	public static DisplayObject AddToDisplayList(DisplayObject disp, bool isFluid = false, Layer layer = Layer.CONTENT)
	{
		if (disp == null)
		{
			return disp;
		}
		if (isFluid)
		{
			disp.scaleX = UniSWFUtils.fluidScale;
			disp.scaleY = UniSWFUtils.fluidScale;
		}

		switch (layer)
		{
			case Layer.STAGE:
				Stage.addChild(disp);
				break;
			case Layer.OVERLAY:
				_overlay.addChild(disp);
				break;
			case Layer.CONTENT:
				_content.addChild(disp);
				break;
			default:
				Stage.addChild(disp);
				break;
		}

		return disp;
	}

	public static void SwapDisplay(DisplayObject disp_a, DisplayObject disp_b)
	{
		if (disp_a == null)
		{
			return;
		}
		if (disp_b == null)
		{
			return;
		}
		if (disp_a.parent != disp_b.parent)
		{
			return;
		}
		// addChildAt moves disp_b to the index disp_a holds in their shared parent.
		disp_a.parent.addChildAt(disp_b, disp_a.parent.getChildIndex(disp_a));
	}

	public static IEnumerator ShadeStage(float value)
	{
		if (black == null)
		{
			black = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "black");
			// Sized at 1.5 times the screen and shifted back by a quarter, the shade overhangs
			// every edge: on a screen 1000 wide it spans -250 to 1250.
			black.width = Screen.width * 1.5f;
			black.height = Screen.height * 1.5f;
			black.x = Screen.width * -0.25f;
			black.y = Screen.height * -0.25f;
			black.alpha = 0f;
		}
		if (ReversidUtils.IsEqualsDouble(value, 0))
		{
			if (black != null)
			{
				UniSWFUtils.RemoveFromDisplayList(black);
				black = null;
			}
			return Routine.Empty();
		}
		AddToDisplayList(black, false, Layer.OVERLAY);
		if (shadeTween != null)
		{
			// Stopping the previous tween keeps two fades from writing alpha at once; the new fade
			// starts from the current alpha.
			shadeTween.Stop();
		}
		shadeTween = Tween.Create(black.alpha, value, 0.4f, 0, Easing.easeOutExpo).OnStart(() =>
		{
			if (black != null)
			{
				black.visible = true;
			}
		}).OnUpdate(v =>
		{
			// A later call with zero can remove the shade, so the tween stops itself instead of
			// touching a cleared clip.
			if (black == null)
			{
				if (shadeTween != null)
				{
					shadeTween.Stop();
				}
				return;
			}
			black.alpha = v;
		}).OnComplete(() =>
		{
			if (black != null)
			{
				black.visible = value > 0;
			}
		}).ToRoutine();
		return shadeTween;
	}
	//---------------------------------
	// MonoBehaviour
	//---------------------------------
	private void Awake()
	{
		OVL2DCam = gameObject.GetComponent<Camera>();
		Stage = gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
		_overlay = new DisplayObjectContainer();
		_content = new DisplayObjectContainer();
		if (Stage != null)
		{
			// Content is added before overlay, so the overlay layer draws above it.
			Stage.addChild(_content);
			Stage.addChild(_overlay);
		}
	}

	private void Start()
	{
		if (Stage == null)
		{
			Stage = gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			if (Stage != null)
			{
				Stage.addChild(_content);
				Stage.addChild(_overlay);
			}
		}
	}

	private void OnDestroy()
	{
		OVL2DCam = null;
		Stage = null;
	}
}
