/*
 * Repeating timer that calls a callback every interval seconds and counts the calls in Counter.
 * Start resets Counter and does nothing while a run is active. Stop ends the coroutine and drops
 * the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main
{
	public class TimmingSync
	{
		public const float BONUS_INTERVAL = 3.0f;
		
		public bool IsAnimating
		{
			get { return mAnimationTask != null; }
		}
		public int Counter {get; private set;}

		public void Start(float interval, Action callback)
		{
			if (mAnimationTask != null)
			{
				return;
			}
			Counter = 0;
			mInterval = interval;
			mCallback = callback;
			mAnimationTask = Routine2.Serial(Animation());
			UnityUtils.StartCoroutine(mAnimationTask);
		}
		
		public void Stop()
		{
			UnityUtils.StopCoroutine(mAnimationTask);
			mAnimationTask = null;
			mCallback = null;
		}
		
		private IEnumerator Animation()
		{
			// The wait is built once from mInterval. This is fine because Start cannot change the
			// interval while a run is active.
			WaitForSeconds wait = new WaitForSeconds(mInterval);
			while (true)
			{
				yield return wait;
				if (mCallback != null)
				{
					mCallback();
				}
				else
				{
					// A null callback, for example one given as null to Start, makes the first
					// tick call Stop. That clears mAnimationTask, so IsAnimating turns false.
					Stop();
				}
				Counter++;
			}
		}

		#region Privates
		private Action mCallback;
		private float mInterval;
		private Routine2 mAnimationTask;
		#endregion
	}
}
