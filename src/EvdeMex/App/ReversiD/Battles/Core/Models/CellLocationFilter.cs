/*
 * Either passes every cell through unchanged or, in around mode, keeps only cells whose location
 * is among Location.GetAround of the center. The mode comes from a filter string or from JSON.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class CellLocationFilter : ICellFilter
    {
        [JsonProperty]
        private readonly bool _around;

        public CellLocationFilter(string filterstr)
        {
            // Only the exact string around turns the mode on. Null, empty or any other text leaves
            // every cell in.
            _around = (!string.IsNullOrEmpty(filterstr) && filterstr == "around");
        }

        [JsonConstructor]
        public CellLocationFilter(bool around)
        {
            _around = around;
        }

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            if (_around)
            {
                var aroundLocs = Location.GetAround(center);
                return cells.Where(cell => aroundLocs.Any(l => l.Equals(cell.Location)));
            }

            return cells;
        }
    }
}
