/*
 * Decorates a given container with a highlight overlay and three looping star particles, all added
 * directly into that container rather than into this object. The container's size at construction
 * fixes the rect used for placement, so later resizes are not picked up. Each particle restarts
 * its own tween chain until Destroy removes its tweens and detaches it.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class HighlightParticle : AppDisplayObjectContainer
	{
		const int NUM_OF_PARTICLES = 3;
		Rect mRect;
		MovieClip[] mParticles;
		DisplayObjectContainer mContainer_mc;
		NewHighlight mHighlight_mc;


		// 公開メソッド
		//---------------------------------------------
		// コンストラクタ
		public HighlightParticle(DisplayObjectContainer container_mc)
		{
			mContainer_mc = container_mc;
			mRect = new Rect(0, 0, container_mc.width, container_mc.height);
			AddChildren();
		}

		// デストラクタ
		public override void Destroy()
		{
			RemoveHighlight();
			RemoveParticles();
			mContainer_mc = null;
			base.Destroy();
		}

		//---------------------------------------------
		// 内部メソッド
		//===============================================
		private void AddChildren()
		{
			AddAsset(null);
			AddParticles();
			AddHighlight();
		}

		//===============================================
		private void AddHighlight()
		{
			mHighlight_mc = new NewHighlight();
			mHighlight_mc.width = mRect.width;
			mHighlight_mc.height = mRect.height;

			// Inserted at child index 1 of the container and centered on its rect.
			mContainer_mc.addChildAt(mHighlight_mc, 1);
			mHighlight_mc.x = mRect.width * 0.5f;
			mHighlight_mc.y = mRect.height * 0.5f;

            mHighlight_mc.blendMode = 1000;
		}

		//===============================================
		private void AddParticles()
		{
			mParticles = new MovieClip[NUM_OF_PARTICLES];

			for (int i = 0; i < NUM_OF_PARTICLES; i++)
			{
				var mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES, "Star_1");
				mParticles[i] = mc;
				// Particles go in at child index 10 of the container, and each starts its own
				// animation loop.
				mContainer_mc.addChildAt(mc, 10);
				ShinyParticleAnimation(mc);
			}
		}

		private void ShinyParticleAnimation(MovieClip particle_mc)
		{
			// Each cycle starts from scale 0 at a random spot in the middle band: x between 10%
			// and 90% of the width, y between 30% and 60% of the height.
			Scale(particle_mc, 0);
			particle_mc.x = UnityEngine.Random.Range(mRect.width * 0.1f, mRect.width * 0.9f);
			particle_mc.y = UnityEngine.Random.Range(mRect.height * 0.3f, mRect.height * 0.6f);

			// Drifts 40 units upward from that spot with sine easing while the scale tweens run.
			MoveTo(particle_mc, particle_mc.x, particle_mc.y - 40, 1.6f, 0, false, "easeInSine");
			// Grows to a random scale, then shrinks back to 0; that last completion calls this
			// method again, which picks a new spot, so the loop only stops when its tweens are
			// removed.
			ScaleTo(particle_mc, UnityEngine.Random.Range(0.1f, 0.4f), UnityEngine.Random.Range(0.1f, 0.5f), 0, false, "easeInQuint")
				.OnComplete(() =>
				{
					ScaleTo(particle_mc, 0, 0.4f, 0, false, "easeInQuint")
						.OnComplete(() => { ShinyParticleAnimation(particle_mc); });
				});
		}

		//===============================================
		private void RemoveHighlight()
		{
			if (mHighlight_mc != null)
			{
				mHighlight_mc.Destroy();
				mContainer_mc.removeChild(mHighlight_mc);
				mHighlight_mc = null;
			}
		}

		private void RemoveParticles()
		{
			if (mParticles == null) { return; }
			var size = mParticles.Length;
			for (int i = 0; i < size; i++)
			{
				// Tweens are removed before detaching so the completion callbacks stop restarting
				// the loop.
				RemoveTweens(mParticles[i]);
				mContainer_mc.removeChild(mParticles[i]);
			}
			mParticles = null;
		}
	}
}
