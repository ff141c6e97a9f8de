/*
 * Keeps the cells that match a stored CellKind for the given skill region and ignores the center
 * location. The kind is built from a filter string, or restored from JSON through the private
 * field that JsonProperty exposes.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class CellKindFilter : ICellFilter
    {
        [JsonProperty]
        private readonly CellKind _cellKind;

        public CellKindFilter(string filterstr)
        {
            _cellKind = new CellKind(filterstr);
        }

        [JsonConstructor]
        public CellKindFilter(CellKind cellKind)
        {
            _cellKind = cellKind;
        }

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            return cells.Where(cell => cell.IsMatch(_cellKind, skillRegion));
        }
    }
}
