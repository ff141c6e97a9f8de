/*
 * Screen layers coded 0 to 3: background, content, overlay and stage.
 */
namespace EvdeMex.App.ReversiD.Utils
{
	public enum Layer
	{
		BACKGROUND = 0,
		CONTENT = 1,
		OVERLAY = 2,
		STAGE = 3,
	}
}
