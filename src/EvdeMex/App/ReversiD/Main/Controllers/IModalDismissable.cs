namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// A screen or modal stack that can close itself as a modal; a modal navigation controller
	/// hands its dismissal on to the current screen when that screen is one.
	/// </summary>
	public interface IModalDismissable
	{
		void DismissModal();
	}
}
