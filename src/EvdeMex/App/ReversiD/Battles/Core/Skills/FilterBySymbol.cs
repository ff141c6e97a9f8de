/*
 * Keeps only cards whose CardType matches one of a configured list of symbol names, resolved to
 * serial numbers through the battle constants. With no list configured, cards pass through
 * untouched.
 */
using System.Linq;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class FilterBySymbol : AbstractCalcMethod
    {
        [JsonProperty]
        List<string> _symbols;

        public FilterBySymbol(JSONNode param)
        {
            if (param == null) { return; }
            var varNode = param["var"];
            if (varNode == null) { return; }
            var symbolNode = varNode["symbol"];
            if (symbolNode != null)
            {
                // Each child of var.symbol contributes its string value as one symbol name.
                _symbols = symbolNode.Childs.Select(symbolstr => symbolstr.Value).ToList();
            }
        }

        [JsonConstructor]
        public FilterBySymbol(List<string> symbols)
        {
            this._symbols = symbols;
        }

        public override IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> cards)
        {
            if (_symbols == null) // filter is not found
            {
                return cards;
            }
            var symbols = _symbols.Select(symbolstr => SymbolToInt(symbolstr, turnModel.Constant.CardSymbols)).ToList();
            // Every element must be an IBattleCard or Cast throws once the result is enumerated;
            // the filtering itself is lazy.
            return cards.Cast<IBattleCard>().Where(card => symbols.Contains(card.CardType)).Cast<T>();
        }

        int SymbolToInt(string symstr, Dictionary<string, CardSymbol> map)
        {
            if (map == null)
            {
                return 0;
            }
            // An unmapped name falls back to the serial of the "unknown" entry, else 0, so it
            // still matches cards whose CardType equals that fallback.
            int ret = map.ContainsKey(symstr) ? map[symstr].SerialNumber : map.ContainsKey("unknown") ? map["unknown"].SerialNumber : 0;
            return ret;
        }
    }
}
