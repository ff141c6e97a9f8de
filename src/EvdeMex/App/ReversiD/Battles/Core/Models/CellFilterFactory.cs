/*
 * Parses a JSON parameter string. When it has a var object, returns a location filter built from
 * its pick value and then a kind filter built from its cell_from value; otherwise returns an empty
 * list.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public static class CellFilterFactory
    {
        public static List<ICellFilter> Create(string param)
        {
            var json = JSON.Parse(param);
            var varsJson = json["var"];
            if (varsJson == null)
            {
                return new List<ICellFilter>();
            }

            return new List<ICellFilter>
            {
                new CellLocationFilter(varsJson["pick"].Value),
                new CellKindFilter(varsJson["cell_from"].Value),
            };
        }
    }
}
