/*
 * Slides the player and enemy battle UIs in and out by tweening their Slide value. SlideIn and
 * SlideOut choose the sides from a PlayerType and run one tween per side in parallel. Reset sets
 * both back to 0 at once.
 */
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static class UIPresentation
	{
		public static void Reset()
		{
			// A side is skipped when its singleton is missing; the same null check guards
			// CreateTween.
			if (PlayerUI.Instance != null)
			{
				PlayerUI.Instance.Slide = 0f;
				PlayerUI.Instance.Reset();
			}
			if (EnemyUI.Instance != null)
			{
				EnemyUI.Instance.Slide = 0f;
				EnemyUI.Instance.Reset();
			}
		}

		private static IEnumerator CreateTween(float to, IBattleUI target)
		{

            if (target == null)
            {
                return Routine2.Empty();
            }
            // No tween is made when the target is already at the value, so for example SlideIn on
            // a UI already at 0 finishes at once.
            if (ReversidUtils.IsEqualsFloat(target.Slide, to))
            {
                return Routine2.Empty();
            }
            // Tweens from the current Slide to the target over 0.5 seconds with easeOutExpo,
            // writing each step back to Slide.
            return Tween.Create(target.Slide, to, 0.5f, 0f, Easing.easeOutExpo).OnUpdate((float v) => target.Slide = v).ToRoutine();

        }

		public static IEnumerator SlideOut(PlayerType type, bool totallyGone = false)
		{
			// Lazy reads the singletons and their current Slide when the routine starts, not when
			// it is built, so each tween begins from the value at that moment.
			return Routine2.Lazy(delegate
			{
				// For example, SlideOut(PLAYER, true) tweens only PlayerUI, from its current Slide
				// to 2, and the enemy side gets an empty routine.
				float to = (!totallyGone) ? 1f : 2f;
				IEnumerator routine = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER) ? UIPresentation.CreateTween(to, PlayerUI.Instance) : (Routine2.Empty() as IEnumerator);
				IEnumerator routine2 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT) ? UIPresentation.CreateTween(to, EnemyUI.Instance) : (Routine2.Empty() as IEnumerator);
				return Routine2.Parallel(new IEnumerator[]
				{
					routine,
					routine2
				});
			});
		}

		public static Routine2 SlideIn(PlayerType type)
		{
			return Routine2.Lazy(delegate
			{
				IEnumerator routine = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER) ? UIPresentation.CreateTween(0f, PlayerUI.Instance) : (Routine2.Empty() as IEnumerator);
				IEnumerator routine2 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT) ? UIPresentation.CreateTween(0f, EnemyUI.Instance) : (Routine2.Empty() as IEnumerator);
				return Routine2.Parallel(new IEnumerator[]
				{
					routine,
					routine2
				});
			});
		}
	}
}
