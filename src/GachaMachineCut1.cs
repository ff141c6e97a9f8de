/*
 * First cut: 4.5 s in which the camera gives a small jolt at 2.1 s and, for the last 2 s, drops
 * while the screen fades to black, with sound cues along the way.
 */
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

public class GachaMachineCut1 : AbstractGachaMachineCut
{
	protected override float GetTotalDuration()
	{
		return 4.5f;
	}

	protected override void StartAnimation()
	{
		var moveTime = 2f;
		// Starts at 4.5 - 2 = 2.5 s, so the drop and fade end exactly as the cut completes.
		AddTimer(mTotalDuration - moveTime, () =>
		{
			MoveAddCamera(new UnityEngine.Vector3(0f, -1.8f, 0f), moveTime, Ease.InExpo);
			FadeOut(moveTime);
		});

		AddTimer(2.1f, () =>
		{
			// An instant 0.01 drop followed by a 0.2 s bounce back up gives a small jolt that ends
			// at the starting height.
			MoveAddCamera(new UnityEngine.Vector3(0f, -0.01f, 0f), 0f);
			MoveAddCamera(new UnityEngine.Vector3(0f, 0.01f, 0f), 0.2f, Ease.OutBounce);
		});
	}

	protected override void PlayAudios()
	{
		AddTimer(1.3f, () =>
		{
			var audio = mResult.Cards.Count >= 10 ? "sfx_sys011" : "sfx_sys011";
			AudioManager.PlayAudioEvent(audio);
		});
		AddTimer(1.5f, () => { AudioManager.PlayAudioEvent("sfx_sys022"); });
		AddTimer(2f, () => { AudioManager.PlayAudioEvent("sfx_sys013"); });
		AddTimer(2.7f, () => { AudioManager.PlayAudioEvent("sfx_sys018"); });
	}
}
