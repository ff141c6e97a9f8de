/*
 * Keeps every parsed bonus plus the subset whose time window contains a target time. Count, List,
 * the indexer and enumeration all use only that in-session subset. CreateNewList copies all the
 * bonuses into a new instance and works out the subset again for another time, so callers refresh
 * by replacing the instance.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class ImmutableBonusListModel : AppModel, IEnumerable
	{
        /// <summary>
        /// Both lists are created before Parse, because Parse appends to them.
        /// </summary>
        public ImmutableBonusListModel(double targetUnixtime, JSONNode node)
        {
			TargetUnixtime = targetUnixtime;
			
			mAllList = new List<IBonus>();
			mListInSession = new List<IBonus>();
			
			Parse(node);
		}

		public double TargetUnixtime { get; private set; }

		/// <summary>
		/// Counts in-session bonuses only; IsAlwaysEmpty looks at all of them.
		/// </summary>
		public int Count { get { return mListInSession.Count; } }

		public bool Exist { get { return (Count > 0); } }

		public List<IBonus> List { get { return mListInSession; } }

		public bool IsAlwaysEmpty { get { return (mAllList.Count == 0); } }

		public IBonus this[int index]
		{
			get { return mListInSession[index]; }
		}

		public ImmutableBonusListModel CreateNewList(double unixtime)
		{
			// A null node leaves Parse with nothing to add, so the loop below fills both lists.
			// For example, bonuses spanning 100–200 and 300–400 rebuilt at time 150 give an
			// in-session subset holding only the first.
			ImmutableBonusListModel result = new ImmutableBonusListModel(unixtime, null);
			foreach (IBonus item in mAllList)	
			{
				result.mAllList.Add(item);
				result.TargetUnixtime = unixtime;
				if (DateTimeUtils.IsDuration(unixtime, item.FromTime, item.ToTime))	
				{
					result.mListInSession.Add(item);
				}
			}
			return result;
		}

		public bool ExistHalfStaminaBonusNow()
		{
			foreach (IBonus bonus in mListInSession)
			{
				// Needs two checks: in session at TargetUnixtime through the list, and in session
				// now through the bonus itself. An ImmutableBonusModel whose window has ended
				// since the list was built fails the second.
				if (bonus.IsHalfStaminaBonus && bonus.InSession) return true;
			}
			return false;
        }

		public IEnumerator GetEnumerator()
        {
			// Enumerates the in-session subset, not every bonus.
			return new ListEnumerator<IBonus>(mListInSession);
		}
		
		protected List<IBonus> mAllList;
		
		protected List<IBonus> mListInSession;
		
		protected virtual void Parse(JSONNode node)
		{
			if (node == null) {
				return;
			}
			JSONArray list = node.AsArray;
			// AsArray gives null when the node is not a JSON array, so such input leaves both
			// lists empty.
			if (list == null) {
				return;
			}
			foreach (JSONNode item in list)
			{
				ImmutableBonusModel model = new ImmutableBonusModel(item);
				mAllList.Add(model);
				if (DateTimeUtils.IsDuration(TargetUnixtime, model.FromTime, model.ToTime)) {
					mListInSession.Add(model);
				}
			}
			
		}
		
    }

}
