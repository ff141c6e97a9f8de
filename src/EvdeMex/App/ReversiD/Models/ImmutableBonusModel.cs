/*
 * Reads one bonus from JSON: id, type, description and a time window. The half-stamina flag comes
 * from the type, and InSession checks the clock each time it is read.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
    public class ImmutableBonusModel : AppModel, IBonus
    {
        public ImmutableBonusModel(JSONNode node)
        {
            Parse(node);
        }

        public int Id { get; protected set; }
		
		public BonusType Type { get; protected set; }
		
		public string Description { get; protected set; }
		
		public double FromTime { get; protected set; }
		
		public double ToTime { get; protected set; }
		
		public bool IsHalfStaminaBonus { get; protected set; }
		
		public bool InSession { 
			// Recomputed on every read, so the result changes as the clock moves without
			// rebuilding the model.
			get { 
				return APIClock.Instance.IsInSession(FromTime, ToTime);
			}
		}

		public override string ToString ()
		{
			return string.Format("[ImmutableBonusModel: Id={0}, Type={1}, Description={2}, FromTime={3}, ToTime={4}, IsHalfStaminaBonus={5}, InSession={6}]", Id, Type, Description, FromTime, ToTime, IsHalfStaminaBonus, InSession);
		}
		
        protected void Parse(JSONNode node)
        {
			Id = ParseJSONValue(node, "bonus_id", 0);
			Type = ParseEnum(node, "bonus_type", BonusType.UNKNOWN);
			Description = ParseJSONValue(node, "bonus_desc", string.Empty);
			FromTime = ParseJSONValue(node, "from_time", 0.0);
			ToTime = ParseJSONValue(node, "to_time", 0.0);
			// Only the SH type counts as half stamina; UNKNOWN and every other type do not.
			IsHalfStaminaBonus = (Type == BonusType.SH);
        }
	}

}
