/*
 * Shows an arrow mesh with a short fade-and-bob tween, and hides it back at its starting local
 * position.
 */
using DG.Tweening;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class GachaMachineArrow : MonoBehaviour
	{
		Vector3 mPosition;
		MeshRenderer mRenderer;

		void Awake()
		{
			mRenderer = gameObject.GetComponent<MeshRenderer>();
			// The local position at Awake is the rest point that Hide restores and the bob is
			// measured from.
			mPosition = transform.localPosition;
			Hide();
		}

		public void Hide()
		{
			mRenderer.enabled = false;
			gameObject.transform.localPosition = mPosition;
		}

		public void Attention()
		{
			mRenderer.enabled = true;
			// Each loop fades in over 0.1 s while rising from 0.015 above rest over 0.5 s, then
			// fades out over 0.1 s: 0.6 s per loop, 1.2 s for both loops.
			var seq = DOTween.Sequence()
				.SetUpdate(true)
				.SetLoops(2)
				.Append(DOTween.ToAlpha(() => mRenderer.material.color, color => mRenderer.material.color = color, 1, 0.1f))
				.Join(gameObject.transform.DOLocalMoveY(mPosition.y + 0.015f, 0.5f).From().SetEase(Ease.OutQuart))
				.Append(DOTween.ToAlpha(() => mRenderer.material.color, color => mRenderer.material.color = color, 0, 0.1f));
		}
	}
}
