/*
 * Builds a balloon clip from the first-play asset library, places it on the overlay layer hidden,
 * and exposes coroutines to pop it in and fade it out. Show makes it visible as its scale tween
 * starts and then waits one second; Remove fades the whole container and then takes it off the
 * display list. Create must be used since the constructor is private.
 */
using UnityEngine;
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.swf;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	public class RevengeBalloon : DisplayObjectContainer
	{
		internal MovieClip asset;
		private MovieClip innerAsset;

		private RevengeBalloon (MovieClip mc)
		{
			asset = mc;
			addChild (asset);

			// The animated part is the asset's first child; the scale tween acts on it, not on the
			// outer clip.
			innerAsset = asset.getChildAt (0) as MovieClip;

			visible = false;
			// Holds the inner clip on frame 1, and the container stays hidden until Show's tween
			// starts.
			innerAsset.gotoAndStop (1);
		}

		public static RevengeBalloon Create ()
		{
			var view = new RevengeBalloon (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_FIRSTPLAY, "revenge"));
			UniSWFUtils.AddToDisplayList (view, true, Layer.OVERLAY);
			return view;
		}

		public IEnumerator Show ()
		{
			return Routine2.Serial (BalloonAnimation (), Routine2.Wait (1f));
		}

		protected IEnumerator BalloonAnimation ()
		{
			// Each tween value is written to both scaleX and scaleY so the balloon grows evenly,
			// with bounce easing on the way.
			return Tween.Create (0.11f, 0.63f, 0.4f, 0, Easing.easeOutBounce)
				.OnStart (() => {
				visible = true;
			})
				.OnUpdate ((float v) => innerAsset.scaleX = innerAsset.scaleY = v)
				.ToRoutine ();
		}

		public IEnumerator Remove ()
		{
			// The fade is on the container's alpha; Destroy runs only after the tween routine
			// ends.
			return Routine2.Serial (Tween.Create (1, 0, 0.2f, 0, Easing.easeInOutExpo)
				.OnUpdate ((float v) => alpha = v)
				.ToRoutine (), Routine2.Func (Destroy));
		}

		public void Destroy ()
		{
			UniSWFUtils.RemoveFromDisplayList (this);
		}
	}
}
