/*
 * Names easing curves by family and by in, out or in-out variant. Members take implicit values
 * from 0 in the listed order.
 */
namespace EvdeMex.App.ReversiD.Utils
{
	// http://easings.net
	public enum Easing
	{
		linear,

		easeInQuad,
		easeOutQuad,
		easeInOutQuad,

		easeInExpo,
		easeOutExpo,
		easeInOutExpo,

		easeInBack,
		easeOutBack,
		easeInOutBack,

		easeInOutCirc,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutBounce
	}
}
