/*
 * Tracks one touch for a button and reports it as a tap, a drag cancel or a long touch, then
 * removes itself. All live instances are kept in a static list so CancelAll can cancel every
 * pending touch at once. Each Update checks tap, then drag, then long touch, and stops at the
 * first that fires; every one of these outcomes destroys the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UIControls
{
	public class UIButtonCallback : MonoBehaviour
	{
		private static List<UIButtonCallback> mList = new List<UIButtonCallback>();
		public const float LONG_TOUCH_DURATION = 0.2f;
		public static float DRAG_DISTANCE = 0;

		private const float XXHDPI = 480f;
		private const float XXXHDPI = 640f;

		public Action CancellOrDragCallback;
		public Action LongTouchCallback;
		public Action TouchUpCallback;
		public bool IsTouching = true;
		private Vector2 mStartPosition;
		private Vector2 mCurrentPosition;
		private double mDuration;

		public static void SetDragDistance()
		{
			// Drag distance grows with screen density: 7 up to 480 dpi, 21 below 640 dpi, and 35
			// from 640 dpi up, so a 500 dpi screen gets 21.
			if (Screen.dpi <= XXHDPI)
			{
				DRAG_DISTANCE = 7f;
			}
			else if (Screen.dpi < XXXHDPI)
			{
				DRAG_DISTANCE = 21f;
			}
			else
			{
				DRAG_DISTANCE = 35f;
			}
		}

		public static void CancelAll()
		{
			mList.ForEach(item => item.Cancel());
		}

		private void Awake()
		{
			mList.Add(this);
		}

		private void Start()
		{
			mStartPosition = GetTouchPosition();
		}

		private void OnDestroy()
		{
			mList.Remove(this);
		}

		private void Update()
		{
			if (this.CheckTap())
			{
				return;
			}
			if (this.CheckDrag())
			{
				return;
			}
			if (this.CheckLongTouch())
			{
				return;
			}
		}

		private Vector2 GetTouchPosition()
		{
			Vector2 touchPos = Vector2.zero;
			// With several touches the last one wins; with none, the position is zero.
			for (int i = 0; i < Input.touchCount; i++)
			{
				touchPos = Input.GetTouch(i).position;
			}
			return touchPos;
		}

		private bool CheckDrag()
		{
			if (IsTouching)
			{
				mCurrentPosition = this.GetTouchPosition();
				float distance = Vector2.Distance(mCurrentPosition, mStartPosition);
				// Distance is measured from the position taken in Start, and reaching the
				// threshold exactly already counts as a drag.
				if (DRAG_DISTANCE <= distance)
				{
					this.Cancel();
					return true;
				}
			}
			return false;
		}

		private bool CheckLongTouch()
		{
			if (IsTouching)
			{
				this.mDuration += Time.deltaTime;
				if (this.LongTouchCallback != null && this.mDuration >= LONG_TOUCH_DURATION)
				{
					this.LongTouchCallback();
					this.Destroy();
					return true;
				}
			}
			return false;
		}

		private bool CheckTap()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				// Any touch that ends fires the tap, even a finger other than the one that started
				// the press.
				if (Input.GetTouch(i).phase == TouchPhase.Ended)
				{
					if (this.TouchUpCallback != null)
					{
						this.TouchUpCallback();
					}
					this.Destroy();
					return true;
				}
			}
			return false;
		}

		private void Cancel()
		{
			if (this.CancellOrDragCallback != null)
			{
				this.CancellOrDragCallback();
			}
			this.Destroy();
			IsTouching = false;
		}

		private void Destroy()
		{
			UnityEngine.Object.Destroy(this);
		}
	}
}
