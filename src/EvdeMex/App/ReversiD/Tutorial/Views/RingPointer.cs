/*
 * Creates a blinking ring marker of one of three shapes from the first-play asset library and adds
 * it either to the front camera's overlay stage or to the overlay layer. Show makes it visible
 * with the asset fully transparent and starts a looping blink coroutine; Remove stops the loop,
 * fades the container and destroys it. A single blink iterator is built per instance, so start and
 * stop act on the same coroutine.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	public class RingPointer : DisplayObjectContainer
	{
		public enum Type : int
		{
			NORMAL = 0,
			WIDE = 1,
			SQUARE = 2,
		}
		
		internal MovieClip asset;
		/// <summary>
		/// Created once in the constructor so that StopMotion can stop the same iterator that
		/// StartMotion started.
		/// </summary>
		private IEnumerator blinkMotion;

		/// <summary>
		/// Static and shared like the other overlay views; once set, Destroy always removes through
		/// this stage.
		/// </summary>
		private static MovieClipOverlayCameraBehaviour front2D;

		private RingPointer (MovieClip mc)
		{
			asset = mc;
			addChild (asset);
			
			blinkMotion = BlinkMotion ();
			visible = false;
		}
		public static RingPointer Create (Type type)
		{
			// NORMAL and WIDE get their own rings; any other value, including SQUARE, uses the
			// rectangular ring.
			var view = type == Type.NORMAL ? new RingPointer (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_FIRSTPLAY, "ring")) :
				type == Type.WIDE ? new RingPointer (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_FIRSTPLAY, "ring_wide")) :
					new RingPointer (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_FIRSTPLAY, "ring_rect"))  ;

			GameObject go = GameObject.Find ("2D Camera Front");
			if (go != null) {
				
				front2D = GameObject.Find ("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour> ();
				view.scaleX = view.scaleY = UniSWFUtils.fluidScale;
				front2D.stage.addChildAt (view, 0);

			} else {

				UniSWFUtils.AddToDisplayList (view, true, Layer.OVERLAY);

			}
			return view;
		}

		public IEnumerator Show ()
		{
			return Routine2.Serial (Routine2.Func (() => {
				visible = true;
				// The asset starts at alpha 0 so the first blink fades it in from nothing.
				asset.alpha = 0;
			}), Routine2.Func (StartMotion));
		}

		public IEnumerator Remove ()
		{
			// The fade starts from the container's current alpha, which is separate from the asset
			// alpha driven by the blink.
			return Routine2.Serial (Routine2.Func (StopMotion),
				Tween.Create (alpha, 0, 0.2f, 0, Easing.easeInOutExpo)
				.OnUpdate ((float v) => alpha = v)
				.ToRoutine (), 
				Routine2.Func (Destroy));
		}

		public void Destroy ()
		{
			// Stops the loop again so a direct Destroy without Remove also ends the blinking.
			StopMotion ();

			if (front2D != null) {
				
				front2D.stage.removeChild (this);

			} else {

				UniSWFUtils.RemoveFromDisplayList (this);

			}
		}

		private void StartMotion ()
		{
			UnityUtils.StartCoroutine (blinkMotion);
		}

		private void StopMotion ()
		{
			UnityUtils.StopCoroutine (blinkMotion);
		}

		private IEnumerator BlinkMotion ()
		{
			// One WaitForSeconds is reused for every pass of the loop.
			var interval = new WaitForSeconds (2f);
			while (true) {
				// Each pass starts a separate fade-in then fade-out coroutine and does not wait
				// for it, so stopping the loop leaves a fade already under way running to its end.
				UnityUtils.StartCoroutine (Routine2.Serial (Tween.Create (0, 1, 1, 0, Easing.easeInOutCirc)
					.OnUpdate ((float v) => asset.alpha = v)
					.ToRoutine (), 
					Tween.Create (1, 0, 1, 0, Easing.easeInOutCirc)
					.OnUpdate ((float v) => asset.alpha = v)
					.ToRoutine ()));
				yield return interval;
			}
		}
	}
}
