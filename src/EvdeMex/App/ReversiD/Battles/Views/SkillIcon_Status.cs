/*
 * Keeps a row of status icons, keyed by a unique skill instance ID. AddIcon and RemoveIcon change
 * the dictionary at once and return coroutines that fade the icon, play a particle effect and
 * slide the icons to their slots. FlashIcon and SetPrevent animate an icon already in the row.
 * Slot positions come from GetX, which reads the parent's scale, so the container must have a
 * parent before icons are placed.
 */
using pumpkin.display;
using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Utils;

using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class SkillIcon_Status : DisplayObjectContainer
	{
		private Routine2 _adjustPos = null;
		/// <summary>
		/// Maps unique skill ID to its clip; the count gives the slot index of the next icon added.
		/// </summary>
		private Dictionary<string, MovieClip> icons = new Dictionary<string, MovieClip>();

		public SkillIcon_Status()
		{
			Clear();
		}

		public static SkillIcon_Status Create()
		{
			return new SkillIcon_Status()
			{
				name = "statusIcons"
			};
		}

		/// <summary>
		/// お掃除
		/// </summary>
		public void Clear()
		{
			removeAllChildren();
			icons.Clear();
		}

		public IEnumerator AddIcon(string skillID, string skillUqId)
		{
			// The same unique ID is never added twice; repeats return an empty routine.
			if (icons.ContainsKey(skillUqId))
			{
				return Routine2.Empty();
			}

			string name = SkillUtils.ToSkillGroupID(skillID);
			object idx = SkillPresentation.GetSkillStatusIconId((skillID));
			name += "_s";

			var icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "skillStatus");
			// The icon id is a frame number or a frame label.
			if (idx is string label) icon.gotoAndStop(label); else icon.gotoAndStop(System.Convert.ToInt32(idx));
			// Landing on frame 1 is treated as no icon for this skill, so nothing is stored or
			// shown.
			if (icon.currentFrame == 1)
			{
				return Routine2.Empty();
			}
			icon.name = name;
			icon.scaleX = icon.scaleY = 0.6f;
			icon.alpha = 0f;

			var avoidIcon = icon.getChildByName("avoid");
			avoidIcon.alpha = 0;
			avoidIcon.visible = false;

			// Placed at the next free slot at once; AdjustIconPosition then re-tweens every icon.
			icon.x = GetX(icons.Count);

			icons.Add(skillUqId, icon);

			addChild(icon);

			return Routine2.Parallel(
				Tween.Create(0f, 1f, 0.2f, 0f, Easing.easeInOutExpo)
					.OnUpdate(v => icon.alpha = v)
					.ToRoutine(),
				CreateLight(icon),
				AdjustIconPosition()
			);
		}

		public IEnumerator RemoveIcon(string skillUqId)
		{
			if (!icons.ContainsKey(skillUqId))
			{
				return Routine2.Empty();
			}

			var icon = icons[skillUqId];
			// Removed from the map before it fades, so the slide-back excludes it and later
			// lookups miss it.
			icons.Remove(skillUqId);
			return Routine2.Serial(
				Routine2.Parallel(
					CreateSmoke(icon),
					Tween.Create(1f, 0f, 1f, 0f, Easing.easeOutExpo)
						.OnUpdate(v => icon.alpha = v)
						.OnComplete(() => removeChild(icon))
						.ToRoutine()
				),
				AdjustIconPosition()
			);
		}

		public Vector2 GetIconPosition(string skillUqId)
		{
			if (!icons.ContainsKey(skillUqId))
			{
				return Vector2.zero;
			}

			var icon = icons[skillUqId];
			// Gives a global point one scaled slot width right of the icon and its scaled height
			// below it; unknown IDs give Vector2.zero.
			var p = new Vector2(icon.x + 5 + 120 * parent.scaleX * 0.6f, icon.y + 11 + icon.height * parent.scaleX * 0.6f);
			p = localToGlobal(p);
			return p;
		}

		private Routine2 AdjustIconPosition()
		{
			// Only one slide runs at a time; stopping the old one keeps two tweens from writing
			// the same x.
			if (_adjustPos != null)
			{
				_adjustPos.Stop();
			}
			// Lazy builds the tweens when the routine starts, so it moves the icons present then.
			// Each icon slides from its current x to slot i after a 0.3 delay.
			_adjustPos = Routine2.Lazy(() => Routine2.Parallel(icons.Values
				.Select((icn, i) => Tween.Create(icn.x, GetX(i), 0.4f, 0.3f, Easing.easeInOutExpo)
					.OnUpdate(v => icn.x = v)
					.ToRoutine())
				.Cast<IEnumerator>()));

			return _adjustPos;
		}

		private IEnumerator CreateLight(DisplayObject icon)
		{
			var request = AssetBundleUtils.LoadBattleParticle("EFFECT_ICON_FLASH");
			// Waits frame by frame until the particle load finishes.
			while (request.keepWaiting)
			{
				yield return null;
			}
			var go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16);
			OverlayParticlesCamera.AddGameObject(go, icon);
		}

		private IEnumerator CreateSmoke(DisplayObject icon)
		{
			var request = AssetBundleUtils.LoadBattleParticle("EFFECT_ICON_FADE");
			while (request.keepWaiting)
			{
				yield return null;
			}
			var go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16);
			OverlayParticlesCamera.AddGameObject(go, icon);
		}

		/// <summary>
		/// アイコンを光らせます
		/// </summary>
		public IEnumerator FlashIcon(string skillUqId)
		{
			if (!icons.ContainsKey(skillUqId))
			{
				return Routine2.Empty();
			}

			var icon = icons[skillUqId];
			return CreateLight(icon);
		}

		public IEnumerator SetPrevent(bool isPrevent, string skillUqId)
		{
			if (!icons.ContainsKey(skillUqId))
			{
				return Routine2.Empty();
			}

			var icon = icons[skillUqId];
			var avoidIcon = icon.getChildByName("avoid");
			float targetAlpha = isPrevent ? 1 : 0;
			return Tween.Create(avoidIcon.alpha, targetAlpha, 1f, 0, Easing.easeOutExpo)
				.OnStart(() =>
				{
					// Shown before fading in and hidden only after fading out, so the fade is seen
					// both ways.
					if (targetAlpha == 1)
					{
						avoidIcon.visible = true;
					}
				})
				.OnUpdate(v => avoidIcon.alpha = v)
				.OnComplete(() =>
				{
					if (targetAlpha == 0)
					{
						avoidIcon.visible = false;
					}
				})
				.ToRoutine();
		}

		private int GetX(int index)
		{
			float x = 5f;
			// Example: index 2 with parent scale 1 gives 5 + 2 × 120 × 1 × 0.6 = 149 in global
			// space, which is then turned into local coordinates and rounded.
			x += index * 120 * parent.scaleX * 0.6f;
			var p = new Vector2(x, 0);
			p = globalToLocal(p);
			return Mathf.RoundToInt(p.x);
		}
	}
}
