/*
 * Wraps a power-up bonus list read from the node's "powerup_bonus" entry and filtered by the clock
 * time at construction.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class ImmutableCardBoxBonusModel : AppModel
	{
        public ImmutableCardBoxBonusModel(JSONNode node)
        {
            Parse(node);
        }

		public ImmutableBonusListModel PowerUpBonusList { get; protected set; }

        private void Parse(JSONNode node)
        {
			// A null node gives an empty bonus list.
			PowerUpBonusList = new ImmutableBonusListModel(APIClock.Instance.Now, node == null ? null : node["powerup_bonus"]);
		}
	
    }

}
