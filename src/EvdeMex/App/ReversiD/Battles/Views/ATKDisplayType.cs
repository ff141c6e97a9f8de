/*
 * Lists attack display kinds: buff, penetrate or expanded HP, with UNKNOWN as zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum ATKDisplayType
	{
		UNKNOWN,
		BUFF,
		PENETRATE,
		EXPAND_HP
	}
}
