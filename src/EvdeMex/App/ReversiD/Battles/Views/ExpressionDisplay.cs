/*
 * Shows a multiplier as text like "x1.50" and animates it while pieces are counted and equipment
 * bonuses are applied. Increment and Multiple change the running multiplier and redraw it. Calc
 * then applies the multiplier to a stored base value, keeps the rounded result as the new base and
 * resets the multiplier. All animations share one anim slot, so starting a new one stops the
 * previous one.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class ExpressionDisplay : Display, IExpressionDisplay
	{
		float mult_value; //乗算数値
		float increment_value; //加減算数値

		/// <summary>
		/// An increment of 0 counts as 1, so the multiplier alone applies until the first
		/// Increment; for example mult 1.5 with no increments gives 1.5, and after two increments
		/// gives 3.
		/// </summary>
		public float Value { get { return mult_value * (increment_value == 0 ? 1 : increment_value); } }

		internal readonly BitmapFontDisplay NumDisp;
		readonly DisplayObjectContainer numDispContainer;

		public int _value_final{ get; private set; }

		float _base;

		public ExpressionDisplay(NumberStyle style, int size, float value_primary, Align align)
			: base(null)
		{
			_base = value_primary;
			numDispContainer = new DisplayObjectContainer();
			this.addChild(numDispContainer);
			NumDisp = BitmapFontDisplay.Create(style, align);
			NumDisp.name = "Expression";
			NumDisp.Size = size;
			// The text is raised by half its size so it sits centred on the container's origin.
			NumDisp.y = -size * 0.5f;
			numDispContainer.addChild(NumDisp);
			ResetNum();
			ResetDisp();
			visible = false;
		}

		void ResetNum()
		{
			mult_value = 1;
			increment_value = 0;
		}

		//演出用
		void ResetDisp()
		{
			numDispContainer.y = NumDisp.Size * 0.5f - 8;
			numDispContainer.alpha = 1;
		}

		void StopAnim()
		{
			if (anim != null)
			{
				anim.Stop();
			}
			anim = null;
		}

		#region //pieceCount用
		public IEnumerator Increment(bool initialVisible = true)
		{
			// The change is deferred until the routine first runs, so creating the routine alone
			// changes nothing; each run bumps the count that picks the sound effect.
			return Routine2.Lazy(() =>
			{
				updateinvokeCount++;
				ResetDisp();
				AudioManager.PlayAudioEvent(SE.GetPieceCountSE(updateinvokeCount));
				this.visible = initialVisible;
				increment_value += 1;
				return UpdateDisplay(true);
			});
		}

		public IEnumerator Multiple(float dest = 1, bool initialVisible = true)
		{
			return Routine2.Lazy(() =>
			{
				updateinvokeCount++;
				ResetDisp();
				AudioManager.PlayAudioEvent(SE.GetPieceCountSE(updateinvokeCount));
				this.visible = initialVisible;
				mult_value *= dest;
				return UpdateDisplay();
			});
		}

		Routine2 anim;

		int updateinvokeCount;

		IEnumerator UpdateDisplay(bool isInt = false)
		{
			// Integer mode rounds the value; otherwise 0 shows "0.00", anything under 0.01,
			// negatives included, shows "0.01", and the rest get two decimals, so 0.004 reads
			// "x0.01".
			string finalValueStr = isInt ? STMath.RoundToInt(Value).ToString() : (Value == 0f ? "0.00" : (Value < 0.01f ? "0.01" : Value.ToString("F2")));

			StopAnim();
			anim = Routine2.Parallel(
				Routine2.Func(() =>
				{
					visible = true;
					numDispContainer.scaleX = numDispContainer.scaleY = 1;
					alpha = scaleY = scaleX = 1;
					NumDisp.String = "x" + finalValueStr;
					numDispContainer.scaleY = numDispContainer.scaleX = 1.5f;
					numDispContainer.alpha = 1;
				}),
				Tween.Create(1, 0, 0.3f, 0, Easing.easeOutBack)
				.OnUpdate(v =>
				{
					// Scale follows v*0.5+1 as v goes from 1 to 0, so the text shrinks from 1.5
					// back to 1.
					numDispContainer.scaleX = numDispContainer.scaleY = v * 0.5f + 1;
				})
				.OnComplete(() => { numDispContainer.scaleX = numDispContainer.scaleY = 1; })
				.ToRoutine()
			);
			return anim;
		}
		#endregion

		#region //equipment演出用
		public bool IsCalcurating { get; private set; }

		public IEnumerator Calc(int forceFinalValue = -1)
		{
			// IsCalcurating is only set once the fade tween starts and is cleared when it
			// completes; a zero base also skips the whole effect.
			if (IsCalcurating)
			{
				return Routine2.Empty();
			}
			if (_base.IsEqualsFloat(0))
			{
				return Routine2.Empty();
			}
			// The rounded product becomes the new base, so calls compound: base 100 with value 1.5
			// gives 150, and a later Calc with value 2 gives 300.
			_value_final = STMath.RoundToInt(_base * Value);
			_base = _value_final;
			bool isIncrease = Value >= 1;

			StopAnim();
			this.anim = Routine2.Parallel(
				Tween.Create(0, 1, 0.2f, 0.2f, Easing.easeInBack)
				.OnStart(() => 
				{
					IsCalcurating = true;
					AudioManager.PlayAudioEvent(isIncrease ? "sfx_btl014" : "sfx_btl036");
				})
				.OnUpdate(v =>
				{
					numDispContainer.alpha = 1 - v;
					numDispContainer.scaleX = numDispContainer.scaleY = numDispContainer.alpha * 0.7f;
					numDispContainer.y -= NumDisp.Size * 0.05f;
				})
				.OnComplete(() => { IsCalcurating = false; })
				.ToRoutine(),
				BasicAnimation.ZoomUp(this, 1, 1, 1.2f, 0.3f, 0.4f),
				Routine2.Func(ResetNum)
			);
			return anim;
		}

		#endregion
	}
}
