/*
 * Gives a season's display name, its battle and totalize end times, and an IsTotalization check
 * for a given time.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ISeasonReport
    {
        string Season { get; }
		double SeasonBattleToTime { get; }
		double SeasonTotalizeToTime { get; }
		string DisplaySeasonName { get; }
		bool IsTotalization(double now);
	}
}
