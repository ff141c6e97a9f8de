namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// A gacha's plate on the gacha top screen.
	/// </summary>
	public interface IGachaPlateView
	{
		void Destroy();
	}
}
