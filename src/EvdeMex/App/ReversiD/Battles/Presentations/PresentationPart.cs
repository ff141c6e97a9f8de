/*
 * Numbers the presentation parts one to three, with Part1 as the default value zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public enum PresentationPart
	{
		Part1,
		Part2,
		Part3
	}
}
