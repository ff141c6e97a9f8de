/*
 * Second cut, 6.7 s long: after a fade-in from black the camera dollies slowly while three light
 * flashes with camera shakes play, their sounds chosen by the best rarity. Vibration is decided
 * once, when the animation starts.
 */
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Services;
using UnityEngine;

public class GachaMachineCut2 : AbstractGachaMachineCut
{
	protected override float GetTotalDuration()
	{
		return 6.7f;
	}

	protected override void StartAnimation()
	{
		FadeIn(1f);
		SetUpCamera(new Vector3(0f, 0.78f, 2.6f), new Vector3(0f, 180f, 0f));
		// Lasts 6.7 × 1.5 = 10.05 s, so the dolly is still moving when the cut completes.
		MoveAddCamera(new Vector3(0f, 0f, -0.7f), mTotalDuration * 1.5f, Ease.Linear);

		AddTimer(1.34f, () =>
		{
			Highlight(1.5f, 1.5f);
			Swing(0.07f, 0.2f);
			FadeInWhiteShort();

			switch (mResult.BestRartiyType)
			{
				
				case RarityType.A:
				case RarityType.A_plus:
				case RarityType.S:
				case RarityType.S_plus:
					AudioManager.PlayAudioEvent("sfx_sys043");
					break;
				default:
					AudioManager.PlayAudioEvent("sfx_sys042");
					break;
			}
		});

		AddTimer(2.99f, () =>
		{
			Highlight(1.5f, 1.5f);
			Swing(0.09f, 0.2f);
			FadeInWhiteShort();
			switch (mResult.BestRartiyType)
			{
				case RarityType.A:
				case RarityType.A_plus:
					AudioManager.PlayAudioEvent("sfx_sys044");
					break;
				case RarityType.S:
				case RarityType.S_plus:
					AudioManager.PlayAudioEvent("sfx_sys045");
					break;
				default:
					AudioManager.PlayAudioEvent("sfx_sys042");
					break;
			}
		});

		// The random draw happens here, once per cut, not when the timer fires.
		if ( IsVibrate() )
		{
			AddTimer( 3.3f, () => { Vibrate(); } );
		}

		AddTimer(5.4f, () =>
		{
			// The long white flash runs 2.02 s from 5.4 s, ending at 7.42 s, after the 6.7 s
			// completion.
			Highlight(4f, 0.65f, 2f);
			Swing(0.1f, 0.2f);
			FadeInWhiteLong();
			AudioManager.PlayAudioEvent("sfx_sys046");
		});
	}

	bool IsVibrate()
	{
		// Compares enum values, so RR and every member declared after it count as rare.
		bool isVibrateRare = ( (int)mResult.BestRartiyType >= (int)RarityType.RR );
		var gachaVibeRartio = StaticData.Instance.GachaVibeRatio;
		if ( gachaVibeRartio == null )
		{
			// Without ratio data, vibration follows rarity alone.
			return isVibrateRare;
		}

		string rarityKey = isVibrateRare ? "s" : "not_s";
		float vibeRate = gachaVibeRartio[rarityKey].AsFloat;
		float random = Random.value;
		// Vibrates with probability vibeRate; for example a rate of 0.3 gives a vibration on about
		// 30% of cuts.
		return ( random < vibeRate );
	}

	protected override void PlayAudios()
	{
		AddTimer(0.01f, () => { AudioManager.PlayAudioEvent("sfx_sys013"); });
		AddTimer(0.50f, () => { AudioManager.PlayAudioEvent("sfx_sys013"); });
		AddTimer(0.8f, () => { AudioManager.PlayAudioEvent("sfx_sys013"); });
		// Times, not listing order, decide playback, so this cue sounds before the one at 0.8 s.
		AddTimer(0.75f, () => { AudioManager.PlayAudioEvent("sfx_sys017"); });
		AddTimer(2.4f, () => { AudioManager.PlayAudioEvent("sfx_sys017"); });
	}
	
	void Vibrate()
	{
		VibrateService.Start( 3 );
	}
}
