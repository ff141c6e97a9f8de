using UnityEngine;
using EvdeMex.App.ReversiD.Presentations;

namespace EvdeMex.App.ReversiD.Utils
{
	/// <summary>
	/// The app's frame rate: the values of FPS are frames per second.
	/// </summary>
	public static class FPSManager
	{
		public static FPS CurrentFPS { get; private set; } = FPS.LOW;

		public static void ChangeFPS(FPS fps)
		{
			CurrentFPS = fps;
			Application.targetFrameRate = (int)fps;
		}
	}
}
