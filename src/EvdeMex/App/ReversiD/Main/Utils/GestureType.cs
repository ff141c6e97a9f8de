/*
 * Names touch, swipe and finger-moving gestures, with implicit values 0 through 7 in listed order.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Utils
{
	[Flags]
	public enum GestureType
	{
		UNKNOWN,
		TOUCH_BEGAN,
		TOUCH_END,
		SWIPE_TO_LEFT,
		SWIPE_TO_RIGHT,  // 右方スワイプ
		SWIPE_TO_UP,
		SWIPE_TO_DOWN,
		MOVING_FINGER,
	};
}
