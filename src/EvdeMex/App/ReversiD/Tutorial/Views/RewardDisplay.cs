/*
 * Shows a gold or star reward made of item, title and description clips that zoom in one after
 * another, with a particle effect placed over the item. Create adds the view either to the stage
 * of the "2D Camera Front" overlay behaviour, scaled by the fluid scale, or to the overlay layer,
 * and Destroy takes the matching removal path. The camera behaviour and the particle object sit in
 * static fields, so they are shared by all instances. Remove fades the three child clips together,
 * then destroys the view and its particle.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	public class RewardDisplay : DisplayObjectContainer
	{
		public enum Type : int
		{
			GOLD = 0,
			STAR = 1
		}
		
		internal MovieClip asset;

		private MovieClip title;
		private MovieClip desc;
		private MovieClip item;

		/// <summary>
		/// Set only when Create finds the front camera, and never cleared, so after one such Create
		/// every Destroy removes through that stage.
		/// </summary>
		private static MovieClipOverlayCameraBehaviour front2D;

		private const float DELAY = 0.2f;

		private RewardDisplay (MovieClip mc)
		{
			asset = mc;
			addChild (asset);

			this.title = asset.getChildByName ("title") as MovieClip;
			this.desc = asset.getChildByName ("desc") as MovieClip;
			this.item = asset.getChildByName ("item") as MovieClip;
			// All three parts start at scale zero so nothing shows until Show zooms each one in.
			item.scaleY = item.scaleX = desc.scaleY = desc.scaleX = title.scaleY = title.scaleX = 0;
		}

		public static RewardDisplay Create (Type type)
		{
			// Every type other than GOLD gets the star asset.
			string linkage = type == Type.GOLD ? "reward_gold_001" : "reward_star";
			var view = new RewardDisplay (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_FIRSTPLAY, linkage));

			GameObject go = GameObject.Find ("2D Camera Front");
			if (go != null) {
				
				front2D = GameObject.Find ("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour> ();
				view.scaleX = view.scaleY = UniSWFUtils.fluidScale;
				// Index 0 puts the reward behind children already on that stage.
				front2D.stage.addChildAt (view, 0);

			} else {

				UniSWFUtils.AddToDisplayList (view, true, Layer.OVERLAY);

			}
			return view;
		}

		public IEnumerator Show ()
		{
			// Item and particle start at once, the title after DELAY (0.2 s) and the description
			// after 0.4 s, all running in parallel.
			return Routine2.Parallel (BasicAnimation.ZoomUp (item, 0f, 1f, 1.2f, 0.3f, 0.4f),
				Routine2.Func (() => ShowParticle ()),
				Routine2.Then (DELAY, BasicAnimation.ZoomUp (title, 0f, 1f, 1.2f, 0.3f, 0.4f)),
				Routine2.Then (0.4f, BasicAnimation.ZoomUp (desc, 0f, 1f, 1.2f, 0.3f, 0.4f))
				);
		}

		public IEnumerator Remove ()
		{
			return Routine2.Serial (Routine2.Parallel (Tween.Create (1, 0, 0.4f, 0, Easing.easeInOutExpo)
				.OnUpdate ((float v) => {
				item.alpha = v;
				title.alpha = v;
				desc.alpha = v;
			}).ToRoutine ()), Routine2.Func (Destroy));
		}

		public void Destroy ()
		{
			if (front2D != null) {
				
				front2D.stage.removeChild (this);

			} else {

				UniSWFUtils.RemoveFromDisplayList (this);

			}
			RemoveParticle ();
		}
		
		/// <summary>
		/// Only one particle object exists at a time; showing a new one destroys the previous one.
		/// </summary>
		private static GameObject particleObject;
		public void ShowParticle ()
		{
			if (particleObject != null) {
				GameObject.Destroy (particleObject);
			}
			
			var prefab = Resources.Load<GameObject> ("Particles/PowerUpAndEvolution/Get_A");
			particleObject = GameObject.Instantiate (prefab);
			// Puts the particle and its children on layer 11 through UnityUtils.SetLayer.
			UnityUtils.SetLayer (particleObject, 11);
			
			var cameraObject = GameObject.Find ("OtherCam/Main3DBackCamera");
			Camera particleCamera = cameraObject != null ? cameraObject.GetComponent<Camera> () : null;
			// Falls back to the main camera when the named back camera is missing or has no Camera
			// component.
			if (particleCamera == null) {
				particleCamera = Camera.main;
			}
			particleObject.transform.rotation = Quaternion.LookRotation (particleCamera.transform.position);
			particleObject.transform.Rotate (Vector3.left * 90f);
			
			// The item's y is negated before converting to global coordinates, and that point is
			// then used as a screen position.
			var g = this.item.parent.localToGlobal (new Vector2(this.item.x, -this.item.y));
			
			// Depth 10 places the particle 10 units in front of the chosen camera at that screen
			// point.
			particleObject.transform.position = particleCamera.ScreenToWorldPoint (new Vector3(g.x, g.y, 10f));
		}
		
		public void RemoveParticle ()
		{
			if (particleObject != null) {
				GameObject.Destroy (particleObject);
			}
		}
	}
}
