/*
 * Narrows a cell sequence through a chain of filters, optionally shuffles the survivors with a
 * seeded Random, and returns at most a configured number of them. The amount comes either from
 * skill JSON or from the Json.NET constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Core;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class EmptyCellPicker : AbstractCalcMethod
    {
        [JsonProperty]
        readonly int _amount;

        public EmptyCellPicker(JSONNode param)
        {
            if (param == null) { return; }
            var varNode = param["var"];
            var paramNode = param["param"];

            // param.absl wins over var.absl, with 1 as the fallback; the float is truncated, so
            // 2.9 becomes 2.
            _amount = (paramNode["absl"] != null) ? (int)paramNode["absl"].AsFloat : (varNode["absl"] != null) ? (int)varNode["absl"].AsFloat : 1;
        }

        [JsonConstructor]
        public EmptyCellPicker(int amount)
        {
            this._amount = amount;
        }

        public override IEnumerable<ICell> Value(IEnumerable<ICell> cells,
                                                 IEnumerable<ICellFilter> filters,
                                                 ILocation center,
                                                 Region skillRegion,
                                                 RandomSeed seed)
        {
            // With no filter list, the input is returned as is and the amount cap is not applied.
            if (filters == null) { return cells; }
            IEnumerable<ICell> filterd = cells;
            // Each filter receives the previous filter's output, so filter order matters.
            filters.ToList().ForEach((filter) => filterd = filter.Filter(filterd, center, skillRegion));
            if(seed != null) {
                Random rand = new Random(seed.Seed);
                // One seed gives the same random keys and so the same order; ToList fixes that
                // order so the lazy result below indexes a stable list instead of reshuffling on
                // each enumeration.
                filterd = filterd.OrderBy(i => rand.Next()).ToList();
            } else {
                filterd = filterd.ToList();
            }
            int cellcount = filterd.Count();
            int min = STMath.Min(new[] { _amount, cellcount });
            return Enumerable.Range(0, min).Select((i) => filterd.ElementAt(i));
        }
    }
}
