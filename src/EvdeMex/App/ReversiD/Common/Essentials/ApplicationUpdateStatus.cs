/*
 * Update requirement states: none, a forced update, or a manual one.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum ApplicationUpdateStatus
    {
		NONE,
		FORCE_UPDATE,
		MANUAL_UPDATE
    }
}
