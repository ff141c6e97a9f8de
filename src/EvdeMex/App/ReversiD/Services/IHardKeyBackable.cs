/*
 * Implemented by objects that react to the hardware back key.
 */
namespace EvdeMex.App.ReversiD.Services
{
	public interface IHardKeyBackable
	{
		void OnTapHardKeyBackButton();
	}
}
