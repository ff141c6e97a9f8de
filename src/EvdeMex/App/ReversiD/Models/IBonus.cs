/*
 * A timed bonus with an ID, type, description, start and end times, and session and half-stamina
 * flags.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Models
{
	public interface IBonus
	{
		int Id{ get; }
		BonusType Type { get; }
		string Description { get; }
		double FromTime { get; }
		double ToTime { get; }
		bool IsHalfStaminaBonus { get; }
		bool InSession { get; }
	}
}
