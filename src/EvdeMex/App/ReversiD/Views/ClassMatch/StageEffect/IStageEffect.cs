/*
 * Declares only Dispose, leaving it to implementers to decide what the stage effect tears down.
 */
namespace EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect
{
	/// <summary>
    /// 試練のバトルステージ演出用Interface
    /// </summary>
	public interface IStageEffect
	{
		void Dispose();
	}
}
