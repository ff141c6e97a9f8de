using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// シード値生成
	/// </summary>
	public interface IRandomSeedGen
	{
	    /// <summary>
	    /// Seeds are drawn per skill unique id and whether the skill is primary, so each skill roll
	    /// is separate.
	    /// </summary>
	    RandomSeed GetRandomSeed ( string skillUqID, bool isSkillPrimary);

		/// <summary>
		/// 雑魚始めがすなどの、盤面に影響するスキルの効果発現確率
		/// </summary>
		/// <returns>The random seed for question cell.</returns>
		RandomSeed GetRandomSeedForQuestionCell ();

		/// <summary>
		/// New integer id drawn from the same generator.
		/// </summary>
		int NewGuid ();
	}
}
