/*
 * Parses an entry rule from JSON as optional lower and upper bounds on class and on rank, and
 * decides whether a given rank and class may enter. Parse reads the four bounds and derives a
 * single EntryRule label and HasRule from them. Validate checks the bounds on their own: an unset
 * bound (UNKNOWN class, or a rank of zero or less) always passes, so only the bounds that were set
 * can reject.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 单元入场规则
    /// </summary>
	public class ImmutableEntryRuleModel : AppModel, IBattleRule {
			
		public ImmutableEntryRuleModel(JSONNode node)
		{
			Parse(node);
		}
		
		public ClassMatchId NeedClassIdLower { get; private set; }

		public ClassMatchId NeedClassIdUpper { get; private set; }

		public int NeedRankLower { get; private set; }

		public int NeedRankUpper { get; private set; }

		public EntryRuleType EntryRule { get; private set; }

		/// <summary>
		/// true if the battle unit has any entry rules.
        /// </summary>
		public bool HasRule { get; private set; }

		/// <summary>
		/// 通过校验
        /// </summary>
		/// <returns><c>true</c>, if pass validation, <c>false</c> otherwise.</returns>
		/// <param name="rank">Rank.</param>
		/// <param name="classId">Class identifier.</param>
		public bool Validate(int rank, ClassMatchId classId) {
			// Every one of the four bounds must pass. For example, with rank bounds 5 and 10 and
			// no class bounds, rank 12 passes both class checks but fails ValidateRankUpper, so
			// the result is false.
			if (!ValidateClassIdLower(classId) || !ValidateClassIdUpper(classId)) {
				return false;
			}
			
			if (!ValidateRankLower(rank) || !ValidateRankUpper(rank)) {
				return false;
			}
			
			return true;
        }

		private void Parse(JSONNode node)
		{
			NeedClassIdLower = ParseEnum(node, "need_class_id_lower", ClassMatchId.UNKNOWN);
			NeedClassIdUpper = ParseEnum(node, "need_class_id_upper", ClassMatchId.UNKNOWN);
			NeedRankLower = ParseJSONValue(node, "need_rank_lower", 0);
			NeedRankUpper = ParseJSONValue(node, "need_rank_upper", 0);

			// Class bounds take priority in choosing EntryRule. With class lower set and rank
			// lower 10, EntryRule becomes CLASS_LOWER, yet Validate still checks the rank bound.
			// When no bound is set, EntryRule is not assigned here.
			if (NeedClassIdLower != ClassMatchId.UNKNOWN && NeedClassIdUpper != ClassMatchId.UNKNOWN) EntryRule = EntryRuleType.CLASS_BETWEEN;
			else if (NeedClassIdLower != ClassMatchId.UNKNOWN) EntryRule = EntryRuleType.CLASS_LOWER;
			else if (NeedClassIdUpper != ClassMatchId.UNKNOWN) EntryRule = EntryRuleType.CLASS_UPPER;
			else if (NeedRankLower != 0 && NeedRankUpper != 0) EntryRule = EntryRuleType.RANK_BETWEEN;
			else if (NeedRankLower != 0) EntryRule = EntryRuleType.RANK_LOWER;
			else if (NeedRankUpper != 0) EntryRule = EntryRuleType.RANK_UPPER;

			HasRule = (EntryRule != EntryRuleType.NONE);
		}

		/// <summary>
		/// 等级下限
        /// </summary>
		private bool ValidateClassIdLower(ClassMatchId classId) 
		{
			if (NeedClassIdLower == ClassMatchId.UNKNOWN) {
				return true;
			}
			
			// The enum values are compared, so class order depends on the numeric order of
			// ClassMatchId members.
			return classId >= NeedClassIdLower;
		}
		
		/// <summary>
		/// 等级上限
        /// </summary>
		private bool ValidateClassIdUpper(ClassMatchId classId)
		{
			if (NeedClassIdUpper == ClassMatchId.UNKNOWN) {
				return true;
			}
			
			return classId <= NeedClassIdUpper;
		}
		
		private bool ValidateRankLower(int rank) 
		{
			if (NeedRankLower <= 0) {
				return true;
			}
			
			return rank >= NeedRankLower;
		}
		
		private bool ValidateRankUpper(int rank) 
		{
			if (NeedRankUpper <= 0) {
				return true;
			}
			
			return rank <= NeedRankUpper;
		}
		
    }
  
}
