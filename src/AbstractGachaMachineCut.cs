/*
 * Runs one timed camera-and-sound cut of the gacha machine scene, with subclasses supplying the
 * length, the animation and the audio. Setup stores the result, the cut object, the shared scene
 * holder and the completion callback, reads the subclass duration and resets the clock. Appear
 * then lets the subclass register delayed actions through AddTimer. Update advances the clock,
 * runs due actions and fires the completion callback once. The protected helpers tween the shared
 * camera, light and fade masks, so Setup must run before Appear.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using UnityEngine;

public abstract class AbstractGachaMachineCut : IGachaMachineCut
{
	protected ImmutableGachaResultModel mResult;
	private float mCurrentDuration;
	protected float mTotalDuration;
	/// <summary>
	/// Due time for each registered action, keyed by the delegate instance, so one lambda object
	/// holds only one time.
	/// </summary>
	private Dictionary<Action, float> mActionTimes = new Dictionary<Action, float>();
	/// <summary>
	/// Registration order of pending actions; actions that fall due in the same frame run in this
	/// order.
	/// </summary>
	private List<Action> mActions = new List<Action>();
	protected Action mCompleteCallback;
	protected string mBestRarityString;
	protected GameObject mCut;
	protected GachaMachineMain mGachaMachineMain;

	protected abstract float GetTotalDuration();
	protected abstract void StartAnimation();
	protected abstract void PlayAudios();

	public void Setup(ImmutableGachaResultModel result, string bestRarityString, GachaMachineMain gachaMachineMain, GameObject cut,  Action completeCallback)
	{
		mResult = result;
		mBestRarityString = bestRarityString;
		mGachaMachineMain = gachaMachineMain;
		mCut = cut;
		mCompleteCallback = completeCallback;
		// Read after the result is stored, because subclasses such as the third cut base the
		// length on mResult.
		mTotalDuration = GetTotalDuration();
		mCurrentDuration = 0f;
	}

	public virtual void Ready()
	{
		
	}
	
	public void Update(float deltaTime)
	{
		// Elapsed time counts from Setup, and every AddTimer time is measured against it.
		mCurrentDuration += deltaTime;
		// The index only advances when nothing is removed, because RemoveAt shifts the next action
		// into slot i.
		for (int i = 0; i < mActions.Count;)
		{
			var action = mActions[i];
			var actionTime = mActionTimes[action];
			if (actionTime <= mCurrentDuration)
			{
				action();
				mActionTimes.Remove(action);
				mActions.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
		
		// The callback is nulled after its first call, so later frames past the end do not fire it
		// again.
		if (mCurrentDuration > mTotalDuration)
		{
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
				mCompleteCallback = null;
			}	
		}
		
		
	}

	public virtual void Destroy()
	{
		// Clearing the callback as well keeps a late Update from reporting completion after
		// teardown.
		GameObject.Destroy(mCut);
		mCut = null;
		mResult = null;
		mGachaMachineMain = null;
		mActionTimes.Clear();
		mActions.Clear();
		mCompleteCallback = null;
	}
	
	public void Appear()
	{
		// Passing true completes every running tween before it is killed, so tweens from an
		// earlier cut snap to their end state before this cut starts.
		DOTween.KillAll(true);
		StartAnimation();
		PlayAudios();
	}

	protected void Highlight(float time, float from, float to = 0.65f)
	{
		var light = mGachaMachineMain.Light;
		// Tweens the scene light's intensity with an OutExpo ease over time seconds.
		DOTween.To(() => light.intensity, val => light.intensity = val + 0.7f, to, time)
			.SetEase(Ease.OutExpo);
	}
	
	protected void Swing(float value, float time)
	{
		mGachaMachineMain.MainCameraTf.DOShakePosition(time, new Vector3(0f, 0f, value));
	}

	protected void SetUpCamera(Vector3 position, Vector3 rotation)
	{
		mGachaMachineMain.MainCameraTf.position = position;
		mGachaMachineMain.MainCameraTf.eulerAngles = rotation;
	}

	protected void MoveAddCamera(Vector3 position, float time, Ease ease = Ease.InQuad, bool forceStop = true)
	{
		// A zero time jumps the camera by the offset at once; otherwise SetRelative makes DOMove
		// treat position as an offset from the current position.
		if (time == 0f)
		{
			var finalPosition = mGachaMachineMain.MainCameraTf.position + position;
			mGachaMachineMain.MainCameraTf.position = finalPosition;
		}
		else
		{
			mGachaMachineMain.MainCameraTf.DOMove(position, time)
				.SetEase(ease)
				.SetRelative();	
		}
	}

	protected void FadeIn(float time, Ease ease = Ease.OutQuart)
	{
		mGachaMachineMain.SetBlackMask(true);
		var mat = mGachaMachineMain.BlackMask.material;
		// SetUpdate(true) runs the fade independent of Time.timeScale; the black mask is turned
		// off only after it reaches alpha 0.
		DOTween.ToAlpha(() => mat.color, color => mat.color = color, 0, time)
			.SetUpdate(true)
			.SetEase(ease)
			.OnComplete(() => mGachaMachineMain.SetBlackMask(false));
	}
	
	protected void FadeOut(float time, Ease ease = Ease.InQuart)
	{
		mGachaMachineMain.SetBlackMask(true);
		var mat = mGachaMachineMain.BlackMask.material;
		// The mask stays on at full alpha after this fade, so the screen remains black until a
		// later FadeIn.
		DOTween.ToAlpha(() => mat.color, color => mat.color = color, 1, time)
			.SetUpdate(true)
			.SetEase(ease);
	}

	protected void FadeInWhiteShort()
	{
		mGachaMachineMain.SetWhiteMask(true);
		var mat = mGachaMachineMain.WhiteMask.material;
		mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0);
		// Flash of 0.05 s up, 0.0334 s hold and 0.05 s down, about 0.13 s in all, starting from
		// alpha 0.
		var seq = DOTween.Sequence();
		seq.SetUpdate(true);
		seq
			.Append(DOTween.ToAlpha(() => mat.color, color => mat.color = color, 1, 0.05f))
			.AppendInterval(0.0334f)
			.Append(DOTween.ToAlpha(() => mat.color, color => mat.color = color, 0, 0.05f)
				.OnComplete(() => mGachaMachineMain.SetWhiteMask(false)));
	}
	
	protected void FadeInWhiteLong()
	{
		mGachaMachineMain.SetWhiteMask(true);
		var mat = mGachaMachineMain.WhiteMask.material;
		mat.color = new Color(mat.color.r, mat.color.g, mat.color.g, 0);
		// Rises over 0.67 s, holds 0.68 s and falls over 0.67 s, 2.02 s in all.
		var seq = DOTween.Sequence();
		seq.SetUpdate(true);
		seq
			.Append(DOTween.ToAlpha(() => mat.color, color => mat.color = color, 1, 0.67f))
			.AppendInterval(0.68f)
			.Append(DOTween.ToAlpha(() => mat.color, color => mat.color = color, 0, 0.67f)
				.OnComplete(() => mGachaMachineMain.SetWhiteMask(false)));
	}
	
	protected void AddTimer(float keyTime, Action callback)
	{
		// Calling again with the same delegate only moves its due time and adds no second list
		// entry.
		mActionTimes[callback] = keyTime;
		if (! mActions.Contains(callback))
		{
			mActions.Add(callback);
		}
	}
}
