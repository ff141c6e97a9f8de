using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	/// <summary>
	/// Flip line list.
	/// </summary>
	public class FlipLineList : IFlipLines
	{
		public FlipLineList ()
		{
			Lines = new List<IFlipLine> ();
		}

		public override string ToString ()
		{
			var str = string.Format ("FlipLineList[Head:{0},{1} {2}]", 
				                   Head == null ? string.Empty : Head.Col.ToString (),
				                   Head == null ? string.Empty : Head.Row.ToString (),
				                   Head == null ? string.Empty : Head.CardID);
			foreach (FlipLine line in Lines) {
				str += line;
			}

			return str;
		}


		/// <summary>
		/// Gets the lines.
		/// </summary>
		/// <value>The lines.</value>
		public List<IFlipLine> Lines { get; private set; }

		/// <summary>
		/// The <see cref="EvdeMex.App.ReversiD.Battles.Interfaces.IFlipLines"/> with the specified i.
		/// </summary>
		/// <param name="i">The index.</param>
		public IFlipLine this [int i] {
			get { return Lines [i]; }
		}

		/// <summary>
		/// Gets the head.
		/// </summary>
		/// <value>The head.</value>
		public ICell Head { get; private set; }

		/// <summary>
		/// Registers the head.
		/// </summary>
		/// <param name="head">Head.</param>
		public void RegisterHead (ICell head)
		{
			// A head with an unknown region is rejected so Head always belongs to a side.
			if (head.Region == Region.UNKNOWN) {
				throw new Exception ("can't register the head since the region is unknown.");
			}
			Head = head;
		}

		/// <summary>
		/// Gets the tails.
		/// </summary>
		/// <value>The tails.</value>
		public IEnumerable<ICell> Tails {
			get {
				return Lines.Select (line => line.Tail);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty {
			get {
				return Lines.Count == 0;
			}
		}


		public bool HasTrap {
            get {
                // Always false for this list.
                return false;
            }
        }


        /// <summary>
		/// Add a new line.
		/// </summary>
		/// <param name="line">The line.</param>
		public void Add (IFlipLine line)
		{
			Lines.Add (line);
		}

		#region IEnumerable implementation

		public System.Collections.IEnumerator GetEnumerator ()
		{
			return Lines.GetEnumerator ();
		}

		#endregion

		/// <summary>
		/// Gets the flips.
		/// </summary>
		/// <value>The flips.</value>
		public List<ICell> Flips {
			get {
				var flips = new List<ICell> ();
				// The cast to FlipLine throws if a line is another IFlipLine type.
				foreach (FlipLine line in Lines) {
					// Only the flipped cells, without each line's tail.
					flips.AddRange (line.Cells);	
				}

				return flips;
			}
		}

		/// <summary>
		/// Gets all cells.
		/// </summary>
		/// <value>All cells.</value>
		public List<ICell> AllCells {
			get {
				var cells = new List<ICell> ();
				// Head first, then every line's cells followed by its tail.
				if (Head != null) {
					cells.Add (Head);
				}
				foreach (FlipLine line in Lines) {
					cells.AddRange (line.AllCells);	
				}
				return cells;
			}
		}
	}
}
