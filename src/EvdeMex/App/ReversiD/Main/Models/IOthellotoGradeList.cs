/*
 * Indexes GradeCount grades by position, and reports the ticket count, current grade and
 * ToNextGrade.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IOthellotoGradeList
	{
		int Ticket{ get; }
		int GradeCount{ get; }
		IOthellotoGrade this[ int index ]{ get; }
		IOthellotoGrade CurrentGrade{ get; }
		int ToNextGrade{ get; }
	}
}
