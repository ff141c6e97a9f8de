/*
 * A bonus built directly from constructor arguments rather than from JSON. All values, InSession
 * included, are fixed when it is created.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Models
{
	public class BonusMock : IBonus
	{
        public BonusMock(int id, BonusType type, string description, double fromTime, double toTime, bool isHalfStaminaBonus, bool inSession)
        {
			Id = id;
			Type = type;
			Description = description;
			FromTime = fromTime;
			ToTime = toTime;
			IsHalfStaminaBonus = isHalfStaminaBonus;
			InSession = inSession;
        }

		public int Id { get; private set; }
		
		public BonusType Type { get; private set; }
		
		public string Description { get; private set; }
		
		public double FromTime { get; private set; }
		
		public double ToTime { get; private set; }
		
		public bool IsHalfStaminaBonus { get; private set; }
		
		/// <summary>
		/// Unlike ImmutableBonusModel, which checks the clock on every read, this keeps the value
		/// passed in.
		/// </summary>
		public bool InSession { get; private set; }
	}
}
