/*
 * Holds the option tables for the deck-assist menu and picks which IDeckAssist model to build for
 * a deck type. The title list and the assist-type list are paired by index.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using System;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public static class DeckAssistFactory
    {
        public static readonly List<DeckAssistType> ASSIST_TYPE_LIST =
        new List<DeckAssistType>{
            DeckAssistType.MAX_COST, DeckAssistType.DECK_MASTER};

        /// <summary>
        /// Paired by index with ASSIST_TYPE_LIST: index 0 is MAX_COST, shown as "最大cost", and index
        /// 1 is DECK_MASTER, shown as "屬性限制".
        /// </summary>
        public static readonly List<string> TITLE_LIST =
        new List<string>{
            "最大cost", "屬性限制"};
        
        /// <summary>
        /// Thirteen cost caps, from 200 down to 80 in steps of 10.
        /// </summary>
        public static readonly List<int> COST_LIST =
        new List<int>{
            200, 190, 180, 170, 160,
            150, 140, 130, 120, 110,
            100, 90, 80};

        public static readonly List<DeckMaster> DECK_MASTER_LIST =
        new List<DeckMaster>{
            DeckMaster.COMBINATION,
            DeckMaster.CONTROL,
            DeckMaster.BEATDOWN,
            DeckMaster.DECK};

        /// <summary>
        /// Only NORMAL decks get menu entries: one unchecked EXCLUSIVE_CHECK entry per title, in
        /// TITLE_LIST order. Every other deck type gets an empty list.
        /// </summary>
        public static List<ISelectMenuInfo> CreateFirstSelectMenuList(DeckType deckType)
        {
            var result = new List<ISelectMenuInfo>();

            switch(deckType)
            {
                case DeckType.NORMAL:
                    TITLE_LIST.ForEach(title => {
                        result.Add(new SelectMenuInfo(title, CheckableType.EXCLUSIVE_CHECK, false));
                    });
                    break;
            }

            return result;
        }
        /// <summary>
        /// Only CLASS_MATCH uses userMaxCost, capping the deck's limit at the lower of the two
        /// values. A deck limit of 150 and a user limit of 120 give 120. Deck types without a case,
        /// such as TRIAL_DECK, get null.
        /// </summary>
        public static IDeckAssist CreateDefaultAssist(int userMaxCost, DeckTypeInfoModel deckTypeInfo)
        {
            switch(deckTypeInfo.Type)
            {
                case DeckType.NORMAL:
                    return new NormalDeckAssistModel(deckTypeInfo.MaxCost);

                case DeckType.CUP:
                    return new CupDeckAssistModel(deckTypeInfo.MaxCost, deckTypeInfo.RegulationText);

                case DeckType.CLASS_MATCH:
                    return new ClassMatchDeckAssistModel(Math.Min(deckTypeInfo.MaxCost, userMaxCost), deckTypeInfo.RegulationText);

                case DeckType.TOWER:
                    return new TowerDeckAssistModel(deckTypeInfo.MaxCost, deckTypeInfo.RegulationText);
            }

            return null;
        }
    }
}
