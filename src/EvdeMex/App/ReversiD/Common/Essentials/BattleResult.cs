namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum BattleResult
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        WIN,
        LOSE,
        CLEAR,
        GIVEUP,
		NOGAME,
		/// <summary>
		/// Not decided yet (a battle under way).
		/// </summary>
		NONE
    }
}
