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
		// The names the views and presentations use as well (BattleMenu's end banner): the same
		// banners. A lost quest is over; a lost PvP match is lost.
		None = UNKNOWN,
		Win = YOU_WIN,
		Lose = GAME_OVER,
		DeathPvP = YOU_LOSE,
		Clear = STAGE_CLEAR,
	}
}
