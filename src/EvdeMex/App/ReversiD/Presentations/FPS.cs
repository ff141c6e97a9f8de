namespace EvdeMex.App.ReversiD.Presentations
{
	/// <summary>
	/// --デバッグメニュー用--
	/// アプリの動作フレームレートの種類
	/// </summary>
	public enum FPS
	{
		/// <summary>
		/// Values are frames per second and can be applied directly as target frame rates.
		/// </summary>
		LOW = 30,
		MEDIUM = 45,
		HIGH = 60
	}
}
