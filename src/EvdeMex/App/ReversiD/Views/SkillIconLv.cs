/*
 * Draws a skill icon, with or without a level, centred on its own origin and placed on screen over
 * a 3D guide object. Create adds each icon to the background layer, records its starting scale,
 * resets it to hidden and inactive, and adds it to a static list. HideAll and ShowAll act only on
 * list members flagged active. Destroy deactivates, hides and removes the icon from the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using EvdeMex.App.ReversiD.Utils;

using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using System;
using System.Linq;

using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
	public class SkillIconLv : DisplayObjectContainer
	{
		private static readonly List<SkillIconLv> allIcons = new List<SkillIconLv>();

		private readonly GameObject guide;

		public SkillIconLv(GameObject guide, string skillID, int lv)
		{
			this.guide = guide;

			var icon = SkillDisplayFactory.CreateSkillIconAndLv(skillID, lv);
			icon.name = string.Format("icon_{0}_{1}", skillID, lv);
			// Centring makes the x and y set by AdjustPosition the icon's centre.
			icon.x = -icon.width / 2;
			icon.y = -icon.height / 2;

			addChild(icon);
		}

		public SkillIconLv(GameObject guide, string skillID)
		{
			this.guide = guide;

			var icon = SkillDisplayFactory.CreateSkillIcon(skillID);
			icon.name = string.Format("icon_{0}", skillID);
			icon.x = -icon.width / 2;
			icon.y = -icon.height / 2;

			addChild(icon);
		}

		/// <summary>
		/// アイコン生成時の高速化のため、ここにベタ書きし
		/// SkillIconFactoryの利用を回避しています
		/// </summary>
		/// <param name="guide">Guide.</param>
		/// <param name="skillID">Skill ID.</param>
		/// <param name="lv">Level.</param>
		public static SkillIconLv Create(GameObject guide, string skillID, int lv)
		{
			// "AVOID" gets the icon without a level.
			var icon = skillID == "AVOID" ? new SkillIconLv(guide, skillID) : new SkillIconLv(guide, skillID, lv);
			AddToDisplayList(icon);

			icon.Initialize();
			allIcons.Add(icon);
			return icon;
		}

		private static void AddToDisplayList(DisplayObject skillIcon)
		{
			// An icon already on stage is not added again.
			if (skillIcon.stage != null)
			{
				return;
			}
			skillIcon.AddToDisplayList(true, Layer.BACKGROUND);
		}

		public static IEnumerator HideAll()
		{
			// The hide runs when the routine runs, not when HideAll is called.
			return Routine2.Func(() => allIcons.Where(icon => icon.IsActive).ToList().ForEach(icon => icon.Hide()));
		}

		public static Routine2 ShowAll()
		{
			// Decided when the routine starts: if every active icon is already fully opaque,
			// nothing is tweened.
			return Routine2.Lazy(() => allIcons.Any(icon => icon.IsActive && icon.alpha != 1) ?
				Routine2.Parallel(allIcons.Where(icon => icon.IsActive).Select(icon => icon.Show()).ToArray()) : Routine2.Empty());
		}

		//---------------------------------------
		
		public float InitialScale { get; private set; }

		public bool IsActive { get; private set; }

		public void Initialize()
		{
			InitialScale = scaleX;
			Reset();
		}

		public void Activate()
		{
			IsActive = true;
			AdjustPosition();
		}

		public void DeActivate()
		{
			IsActive = false;
		}

		public void Hide()
		{
			if (twn != null)
			{
				twn.Stop();
			}
			UniSWFUtils.RemoveFromDisplayList(this);
			alpha = 0;
			visible = false;
		}

		private Routine2 twn = null;

		public IEnumerator Show()
		{
			// An icon already visible or partly faded in gets no new tween.
			if (alpha != 0 || visible)
			{
				return Routine2.Empty();
			}

			if (twn != null)
			{
				twn.Stop();
			}
			twn = Tween.Create(0, 1f, 0.4f, 0, Easing.easeInOutExpo)
				.OnStart(() =>
				{
					AddToDisplayList(this);
					visible = true;
				})
				.OnUpdate(v =>
				{
					// If the icon was deactivated and hidden while fading in, it hides again
					// instead of finishing the fade.
					if (!IsActive && !visible)
					{
						Hide();
						return;
					}
					alpha = v;
				})
				.ToRoutine();
			return twn;
		}

		public void Recovery()
		{
			// Recovery skips the tween: full opacity at once, then it is activated and moved over
			// the guide.
			alpha = 1;
			AddToDisplayList(this);
			visible = true;
			Activate();
		}

		public void Reset()
		{
			Hide();
			ResetScale();
			IsActive = false;
		}

		public void ResetScale()
		{
			scaleX = scaleY = InitialScale;
		}

		public void Destroy()
		{
			DeActivate();
			Hide();
			allIcons.Remove(this);
		}

		public void AdjustPosition()
		{
			// Reads the guide's current world position each call, so it must be called again after
			// the guide moves.
			var pos = UnityUtils.WorldToScreen(guide.transform.position);
			x = pos.x;
			y = pos.y;
		}
	}
}
