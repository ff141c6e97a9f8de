/*
 * Lists curse display states: none, new, stay, more or shift, with NONE as zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum CurseDisplayStatus
	{
		NONE,
		NEW,
		STAY,
		MORE,
		SHIFT
	}
}
