/*
 * Names three atlases, with UNKNOWN as the default value zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public enum AtlasName
	{
		UNKNOWN,
		ATLAS_1,
		ATLAS_2,
		ATLAS_3
	}
}
