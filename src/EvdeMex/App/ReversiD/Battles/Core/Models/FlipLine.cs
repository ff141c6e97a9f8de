using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	/// <summary>
	/// Flip line.
	/// </summary>
	public class FlipLine : Battles.Interfaces.IFlipLine
	{
		/// <summary>
		/// A flip line walks in one step direction; each component is clamped to -1..1, so (3, -5)
		/// becomes (1, -1).
		/// </summary>
		public FlipLine (int dx = 0, int dy = 0)
		{
			Cells = new List<ICell> ();

			if (dx < -1) {
				dx = -1;
			} else if (dx > 1) {
				dx = 1;
			}

			if (dy < -1) {
				dy = -1;
			} else if (dy > 1) {
				dy = 1;
			}

			Dx = dx;
			Dy = dy;
		}
		#region IEnumerable implementation

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public System.Collections.IEnumerator GetEnumerator ()
		{
			return Cells.GetEnumerator ();
		}

		#endregion

		/// <summary>
		/// Add the specified cell.
		/// </summary>
		/// <param name="cell">Cell.</param>
		public void Add (ICell cell)
		{
			Cells.Add (cell);
		}

		/// <summary>
		/// Gets all cells.
		/// </summary>
		/// <value>All cells.</value>
		public List<ICell> AllCells {
			get {
				// The flipped cells followed by the tail, which is not in Cells.
				var cells = new List<ICell> (Cells);
				if (Tail != null) {
					cells.Add (Tail);
				}
				return cells;
			}
		}

		/// <summary>
		/// Contains the specified cell.
		/// </summary>
		/// <returns>The contains.</returns>
		/// <param name="cell">Cell.</param>
		public bool Contains (ICell cell)
		{
			// Checks only the flipped cells, never the tail.
			return Cells.Contains (cell);
		}

		/// <summary>
		/// Gets the tail.
		/// </summary>
		/// <value>The tail.</value>
		public ICell Tail { get; set; }

		/// <summary>
		/// Gets the dx.
		/// </summary>
		/// <value>The dx.</value>
		public int Dx { get; private set; }

		/// <summary>
		/// Gets the dy.
		/// </summary>
		/// <value>The dy.</value>
		public int Dy { get; private set; }

		/// <summary>
		/// Gets the cells.
		/// </summary>
		/// <value>The cells.</value>
		public List<ICell> Cells { get; internal set; }
	}
}
