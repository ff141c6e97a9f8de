/*
 * Names the parts of a point breakdown with explicit codes 0 to 4. Because the values are written
 * out, each name stays tied to its code even if entries are reordered.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public enum PointDetailEnum
	{
		WIN = 0,
		LOSE = 1,
		CONTINUOUS_WIN_CNT = 2,
		RANKING_DIFF = 3,
		FIRST_LOSE_OFFSET = 4,
	}
	
}
