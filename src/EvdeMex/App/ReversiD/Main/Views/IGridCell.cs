/*
 * A grid cell with a settable index and a read-only cell size.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public interface IGridCell
	{
		int Index{ get; set; }
		Vector2 CellSize{ get; }
	}
}
