/*
 * Internal dolly states: ready, field-of-view change and dolly zoom, visible only inside this
 * assembly.
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	internal enum DollyStatus
	{
		READY,
		FOV_CHANGE,
		DOLLY_ZOOM
	}
}
