/*
 * Exposes start, stop, reset and discard controls, with no state that can be read back.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Services
{
	/// <summary>
	/// オンラインインジケータ操作用
	/// </summary>
	internal interface ILiveStatus
	{
		void Start();
		void Stop();
		void Reset();

		void Discard();
	}
	
}
