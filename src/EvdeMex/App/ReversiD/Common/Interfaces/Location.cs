/*
 * Represents a grid cell by column and row, with value equality against any ILocation and a helper
 * that lists the eight cells around a centre.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{

    public class Location : ILocation
    {
        public Location(int col, int row)
        {
            Col = col;
            Row = row;
        }

		/// <summary>
		/// Returns neighbours ordered by row r-1, r, r+1, skipping the centre. There is no bounds
		/// check, so cells at an edge include negative or out-of-range coordinates.
		/// </summary>
		public static IEnumerable<ILocation> GetAround(ILocation center)
		{
			int c = center.Col;
			int r = center.Row;
			return new List<ILocation>
			{
				new Location(c - 1, r - 1),
				new Location(c, r - 1),
				new Location(c + 1, r - 1),
				new Location(c - 1, r),
				new Location(c + 1, r),
				new Location(c - 1, r + 1),
				new Location(c, r + 1),
				new Location(c + 1, r + 1),
			};
		}

        public int Col { get; private set; }
        public int Row { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0},{1}]", Col, Row);
        }

        public override int GetHashCode()
        {
            // Col 2, Row 3 gives 17 × 25 × 26 = 11050.
            int hash = 17;
            hash *= 23 + Col;
            hash *= 23 + Row;
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ILocation other = obj as ILocation;
            if (other == null)
            {
                return false;
            }
            if (Col == other.Col && Row == other.Row)
            {
                return true;
            }
            return false;
        }
    }
}
