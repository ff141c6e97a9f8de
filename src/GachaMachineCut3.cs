/*
 * Third cut: the camera settles on a belt conveyor chosen by the best-rarity string, and from 1.5
 * s the pieces in Othellos slide in one after another while the belt animations play. Ready must
 * run after Setup, because it searches mCut, and Othellos must be filled before Appear.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

public class GachaMachineCut3 : AbstractGachaMachineCut
{
	public List<GameObject> Othellos = new List<GameObject>();

	Animation[] mBeltConveyorAnims;

	/// <summary>
	/// Also releases the piece list and belt animations on top of the base teardown.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
		Othellos = null;
		mBeltConveyorAnims = null;
	}

	public override void Ready()
	{
		var cutGoPath = $"GameObject_CC_Cut3/GameObject_CC_Cut3_{mBestRarityString}/beltconver_anm_{mBestRarityString}";
		var cutBeltConveyorTf = mCut.transform.Find( cutGoPath );
		// Every Animation under the rarity's belt is collected and stopped, so the belts stay
		// still until the pieces start moving.
		mBeltConveyorAnims = cutBeltConveyorTf.GetComponentsInChildren<Animation>();
		foreach ( var anim in mBeltConveyorAnims )
		{
			anim.Stop();
		}
	}

	protected override float GetTotalDuration()
	{
		// A single card gives 3.5 s and ten give 5.8 s; every other count, 11 included, gives 6.2
		// s.
		switch (mResult.Cards.Count)
		{
			case 1:
				return 3.5f;
			case 10:
				return 5.8f;
			case 11:
				return 6.2f;
			default:
				return 6.2f;
		}
	}
	
	protected override void StartAnimation()
	{
		Highlight(2f, 2f);
		SetUpCamera(new Vector3(0f, 0.72f, 2.4f), new Vector3(11.42119f, 180f, 0f));
		MoveAddCamera(new Vector3(0f, -0.1f, 0), 1f, Ease.OutBounce);	
		AddTimer(1.5f, () =>
		{
			// Run on the scene holder, so the coroutine runs on a MonoBehaviour.
			mGachaMachineMain.StartCoroutine(ShowOthellos());
			
		});
	}

	protected override void PlayAudios()
	{
		AddTimer(0.2f, () =>
		{
			AudioManager.PlayAudioEvent("sfx_sys018");
		});	
		AddTimer(0.2f, () =>
		{
			AudioManager.PlayAudioEvent("sfx_sys013");
		});	
	}

	private IEnumerator ShowOthellos()
	{
		AudioManager.PlayAudioEvent("sfx_sys021");
		foreach (var anim in mBeltConveyorAnims)
		{
			anim.Play();
		}
		// Each piece starts 0.25 s after the previous and moves to z 2 in 1.5 s; the last one
		// stops at z 0.78 in 1.5 × 0.375 = 0.5625 s.
		var i = 0;
		var totalTime = 0f;
		foreach (var othello in Othellos)
		{
			var z = 2f;
			var time = 1.5f;
			var delay = i * 0.25f;
			//last one
			if ( i == Othellos.Count - 1)
			{
				z = 0.78f;
				time *= 0.375f;
			}
			// Ends as the last piece's finish time; with ten pieces that is 2.25 + 0.5625 = 2.8125
			// s after the coroutine starts, when the belts stop. With no pieces it stays 0.
			totalTime = time + delay;
			ShowOthello(othello, time, delay, z);
			i++;
		}

		yield return new WaitForSeconds(totalTime);
		foreach ( var anim in mBeltConveyorAnims )
		{
			anim.Stop();
		}
	}

	private void ShowOthello(GameObject go, float time, float delay, float z)
	{
		go.SetActive(true);
		go.transform.DOMove(new Vector3(0f, 0f, z), time)
			.SetDelay(delay)
			.SetEase(Ease.Linear);
	}
}
