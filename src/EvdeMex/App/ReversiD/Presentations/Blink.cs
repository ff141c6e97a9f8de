/*
 * Drives per-frame blinking of display objects from one shared engine GameObject that is created
 * when first needed. StartBlink registers a target in a static list and creates the engine on
 * first use. Each engine Update advances BlinkSpeed, then feeds every entry a value swinging
 * between its Min and Max. Once the list is empty the engine destroys itself, clears the static
 * state and resets BlinkSpeed, so the next StartBlink builds a fresh engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Presentations
{
	/// <summary>
	/// 外部定義での挙動
	/// 注：外部定義については引数で渡すDisplayObjectはスコープ内で生成されたもの（クラスのメンバ変数）でなくてはならない、
	/// ローカル変数でその値をキープしていない場合、Unityのガベージコレクタによりオブジェクトが削除され、[Disappeared Object] エラーが大量に発生する
	/// </summary>
	public class Blink : MonoBehaviour
	{
		private static Blink engine;
		private static List<BlinkInfo> targets;

		public static void StartBlink(pumpkin.display.DisplayObject target, float cycleTime, float min, float max, Action<pumpkin.display.DisplayObject, float> exec = null, BlinkType type = BlinkType.SOFT, float startTime = 0)
		{
			if (engine == null)
			{
				CreateEngine();
			}
			if (targets == null)
			{
				targets = new List<BlinkInfo>();
			}
			// A target that is already blinking is ignored, so it keeps its first settings.
			if (targets.Any(bInfo => bInfo.Target == target))
			{
				return;
			}
			targets.Add(new BlinkInfo(target, cycleTime, min, max, exec, type, startTime));
		}

		public static void StopBlink(pumpkin.display.DisplayObject target)
		{
			if (targets == null)
			{
				return;
			}
			var engineInfo = targets.FirstOrDefault(info => info.Target == target);
			if (engineInfo == null)
			{
				return;
			}
			targets.Remove(engineInfo);
		}

		public static void DestroyEngine()
		{
			if (engine == null)
			{
				return;
			}
			Destroy(engine.gameObject);
			Destroy(engine);
			engine = null;
			targets = null;
			BlinkSpeed.Initialize();
		}

		#region private method

		private static void CreateEngine()
		{
			var go = new GameObject("_blink_engine_");
			engine = go.AddComponent<Blink>();
		}
		private float diff;
		private float v;

		private void Update()
		{
			if (targets == null || targets.Count == 0)
			{
				DestroyEngine();
				return;
			}
			BlinkSpeed.UpdateAll();
			for (int info = 0, loopTo = targets.Count; info < loopTo; info++)
			{
				var blinkInfo = targets[info];
				if (blinkInfo == null)
				{
					continue;
				}
				diff = blinkInfo.Max - blinkInfo.Min;
				// Maps the cosine into 0..1 and then into Min..Max: with Min 0.2 and Max 1, a
				// cosine of 1 gives 1 and a cosine of -1 gives 0.2.
				v = (Mathf.Cos(blinkInfo.Time) + 1f) * 0.5f;
				blinkInfo.Exec(blinkInfo.Target, v * diff + blinkInfo.Min);
			}
		}
		#endregion
	}
}
