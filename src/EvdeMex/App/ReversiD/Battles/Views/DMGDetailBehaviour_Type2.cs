/*
 * Plays the damage display's entrance with values taken from Setting_DMGDetail_Type2. Reset hides
 * the display, GetLocation anchors it to the top or bottom edge, and ShowBehaviour shows it and
 * tweens alpha, x, y and scale in parallel.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	using System.Collections;
	using UnityEngine;

	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Utils;

	using pumpkin.display;

	internal class DMGDetailBehaviour_Type2 : IDMGDetailBehaviour
	{
		private SubTotalDMGDisplay _display;

		public DMGDetailBehaviour_Type2(SubTotalDMGDisplay display)
		{
			this._display = display;
		}

		public float TotalDMGDelay
		{
			get
			{
				return Setting_DMGDetail_Type2.Instance.totalDMGDelay;
			}
		}

		public void Reset()
		{
			this._display.visible = false;
			this._display.alpha = 0;
		}

		public Vector2 GetLocation(PlayerType type)
		{
			// The player anchors at the top edge (y = Screen.height) and any other side at 0,
			// shifted by offset_y times fluidScale; with fluidScale 1.5 and offset 40 the shift is
			// 60.
			float offset_y = (type == PlayerType.PLAYER) ? Setting_DMGDetail_Type2.Instance.player_offset_y : Setting_DMGDetail_Type2.Instance.enemy_offset_y;
			var pos = new Vector2(Screen.width / 2, (type == PlayerType.PLAYER) ? Screen.height : 0);
			pos.y += UniSWFUtils.fluidScale * offset_y;
			return pos;
		}

		public IEnumerator ShowBehaviour()
		{
			// Values are captured when the routine is built, and only the positional ones are
			// multiplied by fluidScale.
			var setting = Setting_DMGDetail_Type2.Instance;
			var screenScale = UniSWFUtils.fluidScale;

			float alpha_begin = setting.alpha_begin;
			float alpha_end = setting.alpha_end;
			float x_begin = setting.x_begin * screenScale;
			float x_end = setting.x_end * screenScale;
			float y_begin = setting.y_begin * screenScale;
			float y_end = setting.y_end * screenScale;
			float scale_begin = setting.scale_begin;
			float scale_end = setting.scale_end;
			float duration = setting.duration;

			return
				Routine2.Serial(
					Routine2.Func(() =>
						{
							_display.visible = true;
							_display.alpha = alpha_begin;
						}),
					Routine2.Parallel(
						CreateTween(duration, setting.easing_alpha, v => _display.alpha = alpha_begin + (alpha_end - alpha_begin) * v),
						CreateTween(duration, setting.easing_x, v => _display.x = _display.InitialLocation.x + x_begin + (x_end - x_begin) * v),
						CreateTween(duration, setting.easing_y, v => _display.y = _display.InitialLocation.y + y_begin + (y_end - y_begin) * v),
						CreateTween(duration, setting.easing_scale, v => _display.scaleX = _display.scaleY = scale_begin + (scale_end - scale_begin) * v)
					)
				);
		}

		private IEnumerator CreateTween(float duration, UnityEngine.AnimationCurve easing, System.Action<float> action)
		{
			// The curve reshapes a linear 0-to-1 progress, and every lambda blends its begin and
			// end values with the result.
			float tweenDuration = duration;

			return Tween.Create(0f, 1f, tweenDuration, 0f, Easing.linear).OnUpdate(
				v =>
					{
						action(easing.Evaluate(v));
					}
			).ToRoutine();
		}
	}
}
