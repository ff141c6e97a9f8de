using TMPro;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// The banner type shown at a round change.
    /// </summary>
    public enum WaveDisplayType
    {
        UNKNOWN,
        YOU_WIN,
        YOU_LOSE,
        GAME_OVER,
        STAGE_CLEAR,
        FINAL_BATTLE,
        EXTRA_BATTLE,
		// The names the views and presentations use as well.
		None,
		Win,
		Lose,
		DeathPvP,
		Clear,
	}
}
