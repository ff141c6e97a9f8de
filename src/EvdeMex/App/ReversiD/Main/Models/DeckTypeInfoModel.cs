/*
 * Holds the rules for one deck type read from JSON: cost cap, regulation text, cost cut entries,
 * board ID, date and an optional element correction. When fields are absent, the cap defaults to
 * int.MaxValue and the text defaults to empty. CostCuts is always a list, empty when there is no
 * data. It also lazily caches one CardSpecialInfo per card Id.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class DeckTypeInfoModel : AppModel
    {
        public DeckType Type { get; private set; }

        public int MaxCost { get; private set; }

        public string RegulationText { get; private set; }

        public List<ImmutableDeckCostCutModel> CostCuts { get; private set; }

        public string BoardId { get; private set; }

        public string Date { get; private set; }

        public IElementCorrection ElementCorrection { get; private set; }

        private Dictionary<string, CardSpecialInfo> mInfoDic;

        public DeckTypeInfoModel(DeckType type, JSONNode node = null)
        {
            Type = type;
            mInfoDic = new Dictionary<string, CardSpecialInfo>();
            Parse(node);
        }

        public CardSpecialInfo GetCardSpecialInfo(ImmutableCardModel card)
        {
            if (card == null) return null;
            // Keyed by card Id rather than unique ID, so copies of the same card share one
            // CardSpecialInfo, built from the first card requested.
            if (mInfoDic.ContainsKey(card.Id))
            {
                return mInfoDic[card.Id];
            }
            else
            {
                var info = new CardSpecialInfo(this, card);
                mInfoDic[card.Id] = info;
                return info;
            }
        }

        private void Parse(JSONNode node)
        {
            MaxCost = ParseJSONValue<int>(node, "deck_cost", int.MaxValue);
            RegulationText = ParseJSONValue<string>(node, "deck_regulation", string.Empty);
            ParseDeckCostCut(node);
            BoardId = ParseJSONValue<string>(node, "board_id");
            Date = ParseJSONValue<string>(node, "date");
            // ElementCorrection stays null unless the field is present; a deck's
            // ApplyElementCorrection does nothing when given null.
            if (ValidateJSONValue(node, "element_correction"))
            {
                ElementCorrection = new ImmutableElementCorrectionModel(node["element_correction"]);
            }
        }

        private void ParseDeckCostCut(JSONNode node)
        {
            CostCuts = new List<ImmutableDeckCostCutModel>();
            // A missing node or field leaves CostCuts empty rather than null.
            if (node == null || node["deck_cost_cut"] == null) return;
            var nodes = node["deck_cost_cut"].AsArray;
            foreach (JSONNode n in nodes)
            {
                ImmutableDeckCostCutModel m = new ImmutableDeckCostCutModel(n);
                CostCuts.Add(m);
            }
        }
    }
}
