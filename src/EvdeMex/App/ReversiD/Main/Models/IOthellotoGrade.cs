/*
 * Describes one grade: its price, A and S rates as integers, the added and up cards, and an up
 * level looked up per card.
 */
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface IOthellotoGrade
	{
		OthellotoGrade Grade{ get; }
		int Price{ get; }
		int A_Rate{ get; }
		int S_Rate{ get; }
		List<ImmutableCardModel> AddedCards{ get; }
		List<ImmutableCardModel> UpCards{ get; }
		int GetUpLevel( ImmutableCardModel card );
	}
}
