/*
 * Adds Update, which replaces the power-up bonus list with one rebuilt for the clock's current
 * time.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class MutableCardBoxBonusModel : ImmutableCardBoxBonusModel
	{
        public MutableCardBoxBonusModel(JSONNode node) : base(node)
        {
		}
		
		public void Update()
		{
			// Assigns a new list, so code holding the old instance keeps seeing the old in-session
			// subset.
			PowerUpBonusList = PowerUpBonusList.CreateNewList(APIClock.Instance.Now);
		}
	
    }

}
