/*
 * Log severities with implicit values 0 to 2: log, warning and error.
 */
namespace EvdeMex.App.ReversiD.Utils
{
	public enum LogLevel
	{
		LOG,
		WARNING,
		ERROR,
	}
}
