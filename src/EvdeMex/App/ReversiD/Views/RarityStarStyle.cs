/*
 * Rarity star drawing styles: plain or emboss.
 */
namespace EvdeMex.App.ReversiD.Views
{
	public enum RarityStarStyle
	{
		PLAIN,
		EMBOSS,
	}
}
