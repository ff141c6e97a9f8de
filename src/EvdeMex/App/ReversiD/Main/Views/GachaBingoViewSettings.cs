/*
 * Holds inspector-tuned timings and AnimateOperation settings for the bingo gacha presentation,
 * one header per phase, from the cells appearing through the roulette to the check and bingo
 * effects. CreateAssetMenu lets a settings asset be made from the Unity Create menu.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	[CreateAssetMenu]
	public class GachaBingoViewSettings : ScriptableObject
	{
		[Header( "cell appear settings" )]
		public Assets.AnimateOperation.Settings appearMoveAnim;
		public float appearFadeInDuration;

		[Header( "wait s1" )]
		public float waitDuration1;

		[ Header( "got blink" )]
		public Assets.AnimateOperation.Settings gotBlinkAnim;

		[ Header( "ungot blink" )]
		public Assets.AnimateOperation.Settings ungotBlinkAnim;

		[Header( "wait s2" )]
		public float waitDuration2;
		
		[Header( "roulette wait settings" )]
		public float rouletteDurationMin;
		/// <summary>
		/// The roulette values come in min/max pairs, plus a separate last interval.
		/// </summary>
		public float rouletteDurationMax;	
		public float rouletteIntervalMin;
		public float rouletteIntervalMax;
		public float rouletteIntervalLast;
		/// <summary>
		/// Ints, unlike the float durations above.
		/// </summary>
		public int rouletteLossTimeMin;
		public int rouletteLossTimeMax;

		[Header( "attention blink" )]
		public Assets.AnimateOperation.Settings attentionBlinkAnim;
		public Assets.AnimateOperation.Settings attentionRewardAnim;
		public Assets.AnimateOperation.Settings attentionRayAnim;

		[Header( "wait s3" )]
		public float waitDuration3;

		[Header( "check and bingo settings" )]
		public Assets.AnimateOperation.Settings addCheckAnim;
		public Assets.AnimateOperation.Settings bingoBlinkAnim;

		[Header( "effect layer settings" )]
		public float effectFadeInDuration;
		public float effectTextFadeInDuration;
		public Assets.AnimateOperation.Settings effectTextAnim;
		public Assets.AnimateOperation.Settings effectRayAnim;
	}
}
