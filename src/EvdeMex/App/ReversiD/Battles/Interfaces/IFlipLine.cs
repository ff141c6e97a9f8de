using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// One straight line of flipped cells from a placed piece, walked along the step Dx, Dy.
	/// </summary>
	public interface IFlipLine
	{
		/// <summary>
		/// Cell that closes the line on the far end from the head.
		/// </summary>
		ICell Tail { get; set; }

		bool Contains(ICell cell);

		List<ICell> Cells { get; }

		/// <summary>
		/// Gets the dx.
		/// </summary>
		/// <value>The dx.</value>
		int Dx{ get; }

		/// <summary>
		/// Gets the dy.
		/// </summary>
		/// <value>The dy.</value>
		int Dy{ get; }

	}

}
