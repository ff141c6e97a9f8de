/*
 * Blink strengths: UNKNOWN is 0, then SOFT is 1 and HARD is 2.
 */
namespace EvdeMex.App.ReversiD.Presentations
{
	public enum BlinkType
	{
		UNKNOWN = 0,
		SOFT = 1,
		HARD = 2,
	}
}
