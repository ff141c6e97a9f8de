/*
 * Shows a skill's name as a short pop-up. The constructor builds a hidden container holding the
 * effect movie clip and turns its "base" child to the frame labelled with the skill ID.
 * PlayOneShoot then returns one coroutine that grows and fades the container in, waits, shrinks
 * and fades it out, and finally detaches this object from the display list.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

using pumpkin.display;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class SkillEffectName : DisplayObjectContainer
	{
		private readonly MovieClip mc;
		private readonly DisplayObjectContainer _container;

		private SkillEffectName(string skillID)
		{
			// Kept hidden until the in-tween starts, so it can sit in the display list without
			// showing.
			visible = false;
			_container = new DisplayObjectContainer();
			addChild(_container);

			// Frame 14 of the effect clip holds the "base" child whose frames are labelled by
			// skill ID.
			mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "effectDisplay");
			mc.gotoAndStop(14);
			_container.addChild(mc);
			MovieClip name = mc.getChildByName<MovieClip>("base");
			name.gotoAndStop(skillID);
		}

		public static SkillEffectName Create(string skillID)
		{
			var ret = new SkillEffectName(skillID);
			return ret;
		}

		/// <summary>
		/// Runs in order: zoom-in, wait for delay, zoom-out, detach. With the defaults the two
		/// tweens take 0.4 and 0.7 seconds around a zero wait.
		/// </summary>
		public IEnumerator PlayOneShoot(float delay = 0f, float time_in = 0.4f, float time_out = 0.7f)
		{
			return Routine2.Serial(
					Tween.Create(0f, 1f, time_in, 0f, Easing.easeOutBack)
						.OnStart(() =>
						{
							// Resets alpha and scale on start so every run begins from nothing.
							_container.alpha = 0f;
							_container.scaleX = _container.scaleY = 0f;
							visible = true;
						})
						.OnUpdate(v =>
						{
							_container.alpha = v;
							_container.scaleX = _container.scaleY = v;
						})
						.ToRoutine(),
					Routine2.Wait(delay),
					Tween.Create(1f, 0f, time_out, 0f, Easing.easeOutExpo)
						.OnUpdate(v =>
						{
							_container.alpha = v;
							_container.scaleX = _container.scaleY = v;
						})
						.OnComplete(() => UniSWFUtils.RemoveFromDisplayList(this))
						.ToRoutine()
				);
		}
	}
}
