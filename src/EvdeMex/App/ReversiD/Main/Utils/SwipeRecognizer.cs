/*
 * Turns the first touch point into gesture events by polling Unity's Input every frame in Update.
 * A Began touch records the start point and raises TOUCH_BEGAN. Moved touches raise MOVING_FINGER
 * with the offset from that start, and the first move that isn't axis-aligned fixes
 * IsVerticalSwipe. Ended classifies the offset as a swipe direction or TOUCH_END and then clears
 * the per-gesture state. The optional SwipeArea limits which starting points begin a tracked
 * gesture, and all handlers share one reused SwipeGestureEventArgs object.
 */
using EvdeMex.App.ReversiD.Alerts;
using pumpkin.display;
using pumpkin.events;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Utils
{
	public class SwipeGestureEventArgs : EventArgs
	{
		public Vector2 Direction;

		public GestureType Type;
	}

	public class SwipeRecognizer : MonoBehaviour
	{
		/// <summary>
		/// Computed once, when the class is first used, from the screen width at that moment; on a
		/// 1080-pixel-wide screen the threshold is 162 pixels.
		/// </summary>
		public static readonly float SWIPE_DISTANCE = Screen.width * 0.15f;

		private Vector2 mStartPosition = Vector2.zero;

		private bool mIsDown;

		private SwipeGestureEventArgs mArgs;

		private Rect mRect = default(Rect);

		private DisplayObjectContainer swipeArea;

		private bool mSwipeDirectionDetected;

		/// <summary>
		/// The empty handler keeps the delegate non-null, so DispatchSwipeGestureEvent can call
		/// Invoke even with no subscribers.
		/// </summary>
		private event EventHandler<SwipeGestureEventArgs> SwipeGestureEvent = delegate
		{
		};

		public bool IsVerticalSwipe
		{
			get;
			private set;
		}

		public DisplayObjectContainer SwipeArea
		{
			get
			{
				return this.swipeArea;
			}
			set
			{
				this.swipeArea = value;
				this.UpdateDisplayObjectRect();
			}
		}

		public Vector2 TouchBaganPosition
		{
			get
			{
				return this.mStartPosition;
			}
		}

		private void Awake()
		{
			this.mArgs = new SwipeGestureEventArgs();
		}

		private void Update()
		{
			// While an alert is showing, touches are ignored and any gesture in progress is
			// dropped.
			if (this.SwipeGestureEvent == null || Alert.IsActive)
			{
				this.mIsDown = false;
				return;
			}
			TouchPhase touch = this.GetTouch(0);
			if (touch == TouchPhase.Began)
			{
				this.ResetState();
				this.mStartPosition = this.GetScreenFingerPosition(0);
				this.mIsDown = true;
				// mRect uses the same top-left-origin coordinates as mStartPosition; a start
				// outside it still raises TOUCH_BEGAN, but the later moves and the end are
				// ignored.
				if (this.SwipeArea != null && !this.mRect.Contains(this.mStartPosition))
				{
					this.mIsDown = false;
				}
				this.DispatchSwipeGestureEvent(Vector2.zero, GestureType.TOUCH_BEGAN);
				return;
			}
			if (touch == TouchPhase.Moved)
			{
				if (!this.mIsDown)
				{
					return;
				}
				Vector2 vector = this.GetScreenFingerPosition(0) - this.mStartPosition;
				if (!this.mSwipeDirectionDetected)
				{
					float value = Math.Abs(vector.x);
					float value2 = Math.Abs(vector.y);
					// The axis is chosen only once both components are nonzero: an offset of (5,
					// 0) returns without dispatching, while (10, 20) makes the swipe vertical.
					if (value == 0f || value2 == 0f)
					{
						return;
					}
					this.IsVerticalSwipe = (Math.Abs(vector.y) > Math.Abs(vector.x));
					this.mSwipeDirectionDetected = true;
				}
				this.DispatchSwipeGestureEvent(vector, GestureType.MOVING_FINGER);
				return;
			}
			else if (touch == TouchPhase.Ended)
			{
				if (!this.mIsDown)
				{
					return;
				}
				Vector2 vector2 = this.GetScreenFingerPosition(0) - this.mStartPosition;
				GestureType type = GestureType.TOUCH_END;
				// The larger axis decides the direction, and a tie goes to the vertical branch.
				// With a 162-pixel threshold, (-200, 50) gives SWIPE_TO_LEFT and (20, -170) gives
				// SWIPE_TO_UP, because up is negative y after the flip; anything shorter stays
				// TOUCH_END.
				if (Math.Abs(vector2.x) > Math.Abs(vector2.y))
				{
					if (vector2.x < -SwipeRecognizer.SWIPE_DISTANCE)
					{
						type = GestureType.SWIPE_TO_LEFT;
					}
					else if (vector2.x > SwipeRecognizer.SWIPE_DISTANCE)
					{
						type = GestureType.SWIPE_TO_RIGHT;
					}
				}
				else if (vector2.y < -SwipeRecognizer.SWIPE_DISTANCE)
				{
					type = GestureType.SWIPE_TO_UP;
				}
				else if (vector2.y > SwipeRecognizer.SWIPE_DISTANCE)
				{
					type = GestureType.SWIPE_TO_DOWN;
				}
				this.DispatchSwipeGestureEvent(vector2, type);
				this.ResetState();
				return;
			}
		}

		public void Register(EventHandler<SwipeGestureEventArgs> action)
		{
			// Removing the handler first means that registering the same handler twice leaves only
			// one subscription.
			this.Unregister(action);
			this.SwipeGestureEvent += action;
		}

		public void Unregister(EventHandler<SwipeGestureEventArgs> action)
		{
			this.SwipeGestureEvent -= action;
		}

		private TouchPhase GetTouch(int touchindex = 0)
		{
			if (Input.touchCount > touchindex)
			{
				return Input.GetTouch(touchindex).phase;
			}
			// With no touch the phase reads as Canceled, which none of Update's branches handle,
			// so that frame does nothing.
			return TouchPhase.Canceled;
		}

		private Vector2 GetScreenFingerPosition(int touchindex = 0)
		{
			Vector2 result = Vector2.zero;
			result = Input.GetTouch(touchindex).position;
			// Flips Unity's bottom-up y so that 0 is the top edge; at a height of 1920, a touch at
			// y 100 becomes 1820.
			result.y = (float)Screen.height - result.y;
			return result;
		}

		private void DispatchSwipeGestureEvent(Vector2 direction, GestureType type)
		{
			// The single shared args object is overwritten on each dispatch, so handlers should
			// copy Direction and Type rather than keep the object.
			this.mArgs.Direction = direction;
			this.mArgs.Type = type;
			this.SwipeGestureEvent.Invoke(this, this.mArgs);
		}

		private void UpdateDisplayObjectRect()
		{
			// The rect is captured only when SwipeArea is assigned; moving or rescaling the area
			// later isn't seen until it is set again.
			if (this.SwipeArea != null)
			{
				// The area's local origin is passed through localToGlobal to get its screen
				// corner.
				Vector2 vector = this.SwipeArea.localToGlobal(Vector2.zero);
				this.mRect.x = vector.x;
				this.mRect.y = vector.y;
				this.mRect.width = this.SwipeArea.width * this.rootScaleX(this.SwipeArea, this.SwipeArea.scaleX);
				this.mRect.height = this.SwipeArea.height * this.rootScaleY(this.SwipeArea, this.SwipeArea.scaleY);
			}
			else
			{
				this.mRect.x = (this.mRect.y = (this.mRect.width = (this.mRect.height = 0f)));
			}
		}

		/// <summary>
		/// Multiplies the scale by each ancestor's scaleX up to the root: a scale of 2 under a
		/// parent at 0.5, whose own parent is a root at 1, gives 1.
		/// </summary>
		private float rootScaleX(DisplayObjectContainer disp, float scale)
		{
			if (disp.parent == null)
			{
				return scale;
			}
			return this.rootScaleX(disp.parent, scale * disp.parent.scaleX);
		}

		private float rootScaleY(DisplayObjectContainer disp, float scale)
		{
			if (disp.parent == null)
			{
				return scale;
			}
			return this.rootScaleY(disp.parent, scale * disp.parent.scaleY);
		}

		private void ResetState()
		{
			this.mSwipeDirectionDetected = false;
			this.IsVerticalSwipe = false;
		}
	}
}
