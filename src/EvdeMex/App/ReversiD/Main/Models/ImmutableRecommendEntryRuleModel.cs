/*
 * Parses an advisory minimum rank and its alert text from JSON. The rule type is set only when the
 * parsed minimum is positive, and HasRule and Validate both build on that value.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable recommend entry rule model.
	/// 推荐难度
    /// </summary>
	public class ImmutableRecommendEntryRuleModel : AppModel, IBattleRule {

		public ImmutableRecommendEntryRuleModel(JSONNode node)
		{
			Parse(node);
		}
		
		public RecommendEntryRuleType RecommendEntryRuleType { get; private set; }
		
		public int RecommendRankLower { get; private set; }
		
		public string RecommendRankAlert { get; private set; }
		
		/// <summary>
		/// HasRule is true only when Parse found a positive recommend_rank_lower.
		/// </summary>
		public bool HasRule {
			get { return (RecommendEntryRuleType != RecommendEntryRuleType.NONE); }
		}
		
		/// <summary>
		/// 校验段位
        /// 小于推荐段位的玩家会收到警告信息
		/// </summary>
		/// <returns><c>true</c>, if recommend rank lower was valid, <c>false</c> otherwise.</returns>
		/// <param name="rank">Rank.</param>
		public bool Validate(int rank) 
		{
			// For example, with a recommended minimum of 20, rank 15 returns false and rank 20
			// returns true.
			if (!ValidateRecommendRankLower(rank)) {
				return false;
			}
			return true;
		}
		
		private bool ValidateRecommendRankLower(int rank) 
		{
			// A minimum of zero or less means there is no recommendation, so every rank passes.
			if (RecommendRankLower <= 0) {
				return true;
			}
			
			return rank >= RecommendRankLower;
		}
		
		private void Parse(JSONNode node)
		{
			RecommendRankLower = ParseJSONValue(node, "recommend_rank_lower", 0);
			RecommendRankAlert = ParseJSONValue(node, "recommend_rank_alert", string.Empty);
			// When the minimum is not positive, the rule type is left unassigned.
			if (RecommendRankLower > 0) this.RecommendEntryRuleType = RecommendEntryRuleType.RECOMMEND_RANK_LOWER;
		}
		
    }
  
}
