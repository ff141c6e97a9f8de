/*
 * Describes one ranking tier band as a title, a threshold and a From to To range. From comes from
 * the caller and To is the parsed threshold, except for the AMATEUR title, which is treated as the
 * last band and left open upward.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// Immutable ranking threshold model.
	/// 锦标赛段位的信息
    /// </summary>
	public class ImmutableRankingThresholdModel : AppModel {
			
		/// <summary>
		/// From is passed in rather than read from the node, so the caller decides where this band
		/// starts.
		/// </summary>
		public ImmutableRankingThresholdModel(long from, JSONNode node)
		{
			From = from;
			
			Parse(node);
		}
		
		public CupTitleId TitleId { get; private set; }

		public long Threshold { get; private set; }

		public long From { get; private set; }

		public long To { get; private set; }

		public bool IsLast { get; private set; }
		
		public override string ToString ()
		{
			return string.Format("[ImmutableRankingThresholdModel: TitleId={0}, Threshold={1}, From={2}, To={3}]", TitleId, Threshold, From, To);
		}
		
		private void Parse(JSONNode node) 
		{
			TitleId = ParseEnum(node, "title_id", CupTitleId.UNKNOWN);
			Threshold = ParseJSONValue(node, "threshold", 0L);
			
			// For example, a band made with From 1000 and threshold 5000 covers 1000 to 5000.
			To = Threshold;
			
			IsLast = (TitleId == CupTitleId.AMATEUR);

			// The last band's To becomes long.MaxValue, so any value at or above From falls inside
			// it.
			if (IsLast) {
				To = long.MaxValue;
			}
		}
		
    }

}
