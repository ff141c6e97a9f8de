/*
 * Shows a full-screen character reveal with a rarity effect. The constructor builds the
 * background, floor, character and light, then starts one serial routine: light and floor appear,
 * the character zooms in, a sound plays, the rarity title animates, and finally a particle effect
 * is created. The view closes either when the display timeout fires or when it is tapped. Destroy
 * stops the routine so its later steps do not run on a torn-down view.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.events;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CharacterRarityView : AbstractCharacterDisplay
	{
		protected string mAssetId;
		RarityType mRarityType;
		int mFrontCameraLayer;
		int mBackCameraLayer;
		Routine mTask;
		DisplayObjectContainer mFloorContainer_mc;

		/// <summary>
		/// The timeout is set before the animation starts, so the display interval counts from
		/// construction and includes the animation time.
		/// </summary>
		public CharacterRarityView(DisplayObjectContainer floorContainer_mc, string assetId, RarityType rarityType, int frontCameraLayer, int backCameraLayer, Action completeCallback, float displayInterval = 5000) : base(completeCallback)
		{
			mFloorContainer_mc = floorContainer_mc;
			mAssetId = assetId;
			mRarityType = rarityType;
			mFrontCameraLayer = frontCameraLayer;
			mBackCameraLayer = backCameraLayer;
			AddChildren();
			mDisplayIntervalId = Timer.SetTimeout(displayInterval, delegate() {
				Close();
			});

			// The tap-to-close button is built only once the view is on the stage, and it covers
			// the view itself.
			addEventListener(CEvent.ADDED_TO_STAGE, delegate (CEvent e) {
				// btn is declared before it is assigned so the press delegate can destroy the same
				// button before closing.
				UIButton btn = null;
				btn = new UIButton(this, delegate (UIButton sender) {
					btn.Destroy();
					Close();
				});
				btn.PressedColor = Color.white;
			});
			StartAnimation();
		}

		public override void Destroy()
		{
			base.Destroy();
			// The routine is stopped after the base teardown, so no queued step, such as particle
			// creation, runs afterwards.
			UnityUtils.StopCoroutine(mTask);
			mTask = null;
		}

		protected override void AddChildren()
		{
			AddAsset(null);

			var background_mc = new BackgroundView(0, true);
			mAsset_mc.addChild(background_mc);

			AddFloor(mFloorContainer_mc);

			AddCharacter(mAsset_mc, mAssetId);

			AddBrightnessLight();
		}

		IEnumerator PlayAudio()
		{
			AudioManager.PlayAudioEvent("sfx_sys035");
			yield return null;
		}

		void StartAnimation()
		{
			// Steps run strictly in order, and each IEnumerator step blocks the next until it
			// finishes.
			mTask = Routine.Serial(
				Routine.Wait(0.1f),
				Routine.Func(delegate () {
				ShowBrightnessLight(0.1f, 0.5f);
				ShowFloor(mFloorContainer_mc, 0.1f);
			}),
				Routine.Wait(0.1f),
				AnimateCharacter(),
				Routine.Wait(0.2f),
				PlayAudio(),
				AnimateTitle(),
				Routine.Wait(0.1f),
				Routine.Func(delegate () {
				// The particle is created last, after the title tween has completed, and it uses
				// both camera layers passed to the constructor.
				mEffect_go = ParticleFactory.CreateCardRarity(mRarityType, mFrontCameraLayer, mBackCameraLayer);
			}));
			UnityUtils.StartCoroutine(mTask);
		}

		IEnumerator AnimateTitle()
		{
			var animating = true;
			ShowRarity(mRarityType, 0.2f);
			ShowRarityTitle(mRarityType).OnComplete(delegate () {
				animating = false;
			});
			while(animating) {
				yield return null;
			}
		}

		IEnumerator AnimateCharacter()
		{
			var animating = true;
			ZoomInCharacter(mAsset_mc, mAssetId, 0.4f).OnComplete(delegate () {
				animating = false;
			});
			while(animating) {
				yield return null;
			}
		}
	}
}
