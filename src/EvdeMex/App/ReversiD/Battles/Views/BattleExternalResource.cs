namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum BattleExternalResource
	{
		/// <summary>
		/// Resources loaded from outside; NONE names none.
		/// </summary>
		NONE,
		Tribe_GOD,
		Tribe_DEMON,
		Tribe_DRAGON,
		Tribe_ALL,
		Cell_HEAL,
		Cell_DMG_A,
		Cell_DMG_B,
		Cell_SAVOID,
		Cell_QUESTION,
		Cell_BLACKONLY,
		Cell_WHITEONLY
	}
}
