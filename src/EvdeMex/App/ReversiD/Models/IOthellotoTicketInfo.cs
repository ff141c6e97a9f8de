/*
 * A season's ticket count with a time window, plus new and near-end checks made at a given time.
 */
namespace EvdeMex.App.ReversiD.Models
{
	public interface IOthellotoTicketInfo
	{
		string Season { get; }
		int Ticket { get; }
		double ToTime { get; }
		double FromTime { get; }
		bool IsNew( double now );
		bool IsNearEnd( double now );
	}
}
