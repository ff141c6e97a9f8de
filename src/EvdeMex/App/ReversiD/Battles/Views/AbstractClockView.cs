/*
 * Shows a countdown digit as a SWF movie clip for the "clock" child of a target object, while
 * subclasses supply the asset name, Show, Hide and the callback run after a spin. Initialize sets
 * the colour and count, attaches a DefaultCountDown, hides the view and registers it in a static
 * list. ShowAll, HideAll and FireAll act on that list, and Destroy removes the view from it.
 * ChangeCountClockView stores the next count and has DefaultCountDown spin the view, switch the
 * digit partway through and then call OnCompleteRotate.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Presentations;
	using EvdeMex.App.ReversiD.Utils;

	using pumpkin.display;

	/// <summary>
	/// A abstract class of countdown integers.
	/// </summary>
	public abstract class AbstractClockView : IClockView
	{
		/// <summary>
		/// Shared by every instance. A view joins once, in Initialize, and leaves in Destroy.
		/// </summary>
		protected static readonly List<IClockView> allClockView = new List<IClockView>();

		protected MovieClip number;

		/// <summary>
		/// Colour frame label, the lowercase SkillType name when set through
		/// ChangeColor(SkillType); the Count setter re-applies it.
		/// </summary>
		protected string _currentColorIndex;
		protected int _nextCount;
		protected int _count;

		internal ICountDownBehaviour _cdBehaviour;

		protected AbstractClockView(GameObject target)
		{
			this.PlaceHolder = target.transform.Find("clock").gameObject;

			this.Build();
		}

		public MovieClip View
		{
			get;
			private set;
		}

		public GameObject PlaceHolder
		{
			get;
			private set;
		}

		public float InitScale
		{
			get;
			private set;
		}

		public SkillType SkillType
		{
			get
			{
				if (string.IsNullOrEmpty(this._currentColorIndex)) return SkillType.UNKNOWN;

				SkillType result = SkillType.UNKNOWN;

				// 要素が存在するかを確認します
				if (System.Enum.IsDefined(typeof(SkillType), this._currentColorIndex.ToUpperInvariant()))
				{
					result = (SkillType)System.Enum.Parse(typeof(SkillType), this._currentColorIndex, true);
				}

				return result;
			}
		}

		public int NextCount
		{
			get
			{
				return this._nextCount;
			}
		}

		public int Count
		{
			get
			{
				return this._count;
			}

			// Moves the digit frame first, then re-applies the stored colour label to the digit's
			// first child.
			set
			{
				this._count = value;

				this.ChangeCount(this._count);
				this.ChangeColor(this._currentColorIndex);
			}
		}

		protected void Build()
		{
			this.View = this.BuildView();

			// If no view is built, number stays unset.
			if (this.View == null) return;

			this.number = this.View.getChildByName<MovieClip>("num");
			// Frame 1 is the frame ChangeCount uses for a count of 1.
			this.number.gotoAndStop(1);
		}

		public abstract IEnumerator Show();

		public virtual IEnumerator Fire()
		{
			return Routine2.Empty();
		}

		public virtual void Initialize(int initialCount, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType)
		{
			// The colour is set before Count so that the Count setter re-applies this label
			// instead of an empty one.
			this.ChangeColor(skillType);
			// ここでは最初に表示する数字は0なんだけど
			// そのままだと、バトル開始演出でカウントダウンが始まってしまう。
			this.Count = initialCount;

			this._cdBehaviour = new DefaultCountDown(this);

			this.Hide();

			if (allClockView.Contains(this) == false)
			{
				allClockView.Add(this);
			}
		}

		protected MovieClip BuildView()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, this.assetName);
		}

		protected static void AddToDisplayList(IClockView clockView)
		{
			MovieClip view = clockView.View;
			// A view already on stage is skipped, which also keeps SetInitScale from shrinking it
			// a second time.
			if (view.stage != null) return; // すでに追加されてます。

			UniSWFUtils.AddToDisplayList(view, true, Layer.BACKGROUND);
			clockView.SetInitScale();
		}

		public void SetInitScale()
		{
			// This multiplies the current scale, so every call shrinks the view again. InitScale
			// records the result for the spin and blink tweens.
			this.View.scaleX *= 0.55f;
			this.View.scaleY *= 0.55f;
			this.InitScale = this.View.scaleX;
		}

		public static IEnumerator ShowAll()
		{
			// Runs every Show in parallel only when at least one view is hidden; otherwise it
			// returns an empty routine.
			bool showed = allClockView.Any(cv => !cv.View.visible);
			return showed ? Routine2.Parallel(allClockView.Select(cv => cv.Show())) : Routine2.Empty();
		}

		public static void HideAll()
		{
			allClockView.ForEach(cv => cv.Hide());
		}

		public static IEnumerator FireAll()
		{
			return Routine2.Parallel(allClockView.Select(cv => cv.Fire()));
		}

		public void Destroy()
		{
			this.Hide();
			UniSWFUtils.RemoveFromDisplayList(this.View);

			if (allClockView.Contains(this))
			{
				allClockView.Remove(this);
			}
		}

		public void ChangeCount(int cnt)
		{
			// Counts outside 0 to 9 are ignored. A count of 0 maps to frame 10, and counts 1 to 9
			// use their own frame, so 7 shows frame 7.
			if (cnt < 0 || cnt > 9) return;

			int num = cnt == 0 ? 10 : cnt;
			this.number.gotoAndStop(num);
		}

		public void ChangeColor(SkillType skillType)
		{
			this.ChangeColor(skillType.ToString().ToLowerInvariant());
		}

		public virtual void ChangeColor(string frameLabel)
		{
			this._currentColorIndex = frameLabel;

			// The colour frame is set on the digit's first child, not on number itself.
			MovieClip num = this.number.getChildAt<MovieClip>(0);
			num.gotoAndStop(this._currentColorIndex);
		}

		public virtual void ChangeCountClockView(int count)
		{
			this._nextCount = count;
			// _cdBehaviour exists only after Initialize has run.
			_cdBehaviour.Rotate();
		}

		public void StartBlink()
		{
			// The frame rate is 30 only while the StartBlink call runs, and the previous value is
			// restored right after it.
			int tmp = Application.targetFrameRate;
			Application.targetFrameRate = 30;

			Blink.StartBlink(
				this.View,
				1.0f,
				this.InitScale * 0.9f,
				this.InitScale * 1.4f,
				delegate (DisplayObject disp, float v)
				{
					// Scale swings between 0.9 and 1.4 times InitScale. Alpha is twice the scale,
					// clamped to the range 0 to 1.
					disp.scaleX = disp.scaleY = v;
					disp.alpha = Mathf.Clamp01(v * 2);
				},
				BlinkType.SOFT,
				startTime: -Mathf.PI / 2
			);

			Application.targetFrameRate = tmp;
		}

		protected abstract string assetName
		{
			get;
		}

		public abstract void Hide();

		public abstract System.Action<int> OnCompleteRotate
		{
			get;
		}
	}

	internal class DefaultCountDown : ICountDownBehaviour
	{
		private readonly IClockView _clock;

		public DefaultCountDown(IClockView clock)
		{
			this._clock = clock;
		}

		public void Rotate()
		{
			// Target, scale and view are captured once per call, so each later call starts its own
			// tween.
			int targetCount = this._clock.NextCount;
			float initScale = this._clock.InitScale;
			MovieClip view = this._clock.View;

			bool updated = false;

			// v runs from 4π down to 0. cos(v) flips scaleX through two full turns, while
			// sin(v/(4π)·π) swells the size from 1x up to 2.5x at the midpoint and back down.
			UnityUtils.StartCoroutine(
				Tween.Create(2 * Mathf.PI * 2, 0f, 1, 0, Easing.easeInOutQuad).
				OnUpdate(delegate (float v)
				{
					float cosV = Mathf.Cos(v);
					float rad = v / (2 * Mathf.PI * 2) * Mathf.PI;
					float swellScale = Mathf.Sin(rad) * 1.5f + 1; // 半径
					view.scaleX = cosV * initScale * swellScale;
					view.scaleY = initScale * swellScale;
					// For a target of 0, alpha fades from 1 to 0 and the digit is left as it is.
					// Otherwise the digit switches once, when v first drops below 7.5 (before the
					// midpoint value 2π≈6.28), and only if Count differs from the target.
					if (targetCount == 0)
					{
						view.alpha = v / (2 * Mathf.PI * 2);
					}
					else if (updated == false && v < 7.5f && this._clock.Count != targetCount)
					{
						updated = true;
						this._clock.Count = targetCount;
					}
				}).
				OnComplete(() => this._clock.OnCompleteRotate(targetCount)).
				ToRoutine());
		}
	}
}
