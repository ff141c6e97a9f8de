/*
 * Works out which deck types the player can currently choose, in a fixed order, and turns them
 * into radio-button menu entries. CreateValidDeckTypeList filters GROUP_ALL_LIST using the
 * DeckValidator flags, and CreateSelectMenuInfoList marks the active type as checked.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public static class DeckGroupFactory
    {
        /// <summary>
        /// This order is the menu order. Each entry needs a case in CreateValidDeckTypeList, or
        /// building the list throws.
        /// </summary>
        private static readonly List<DeckType> GROUP_ALL_LIST =
        new List<DeckType>{
            DeckType.NORMAL,
            DeckType.CLASS_MATCH,
            DeckType.CUP,
            DeckType.TOWER,
            DeckType.TRIAL_DECK};

        /// <summary>
        /// The entry for activeDeckType is checked. If that type is not valid, no entry is checked.
        /// For example, a validator with only HasCupDeckList set gives NORMAL and CUP, in that
        /// order.
        /// </summary>
        public static List<ISelectMenuInfo> CreateSelectMenuInfoList(DeckType activeDeckType, DeckValidator deckValidator)
        {
            var validTypeList = CreateValidDeckTypeList(deckValidator);
            var infoList = new List<ISelectMenuInfo>();

            validTypeList.ForEach(deckType => {
                var isChecked = deckType == activeDeckType;
                var info = CreateInfo(DeckHelper.GetDeckTypeName(deckType), isChecked);
                infoList.Add(info);
            });

            return infoList;
        }

        /// <summary>
        /// NORMAL is always included. Every other type is included only when its validator flag is
        /// true.
        /// </summary>
        public static List<DeckType> CreateValidDeckTypeList(DeckValidator deckValidator)
        {
            var validTypeList = new List<DeckType>();

            GROUP_ALL_LIST.ForEach(deckType => {
                var isValid = true;
                switch(deckType)
                {
                    case DeckType.NORMAL:
                        isValid = true;
                        break;

                    case DeckType.CLASS_MATCH:
                        isValid = deckValidator.HasClassMatchDeckList;
                        break;

                    case DeckType.CUP:
                        isValid = deckValidator.HasCupDeckList;
                        break;

                    case DeckType.TOWER:
                        isValid = deckValidator.HasTowerDeckList;
                        break;

                    case DeckType.TRIAL_DECK:
                        isValid = deckValidator.HasTrialDeckList;
                        break;

                    // Cannot be reached with the current list. It throws from inside ForEach if a
                    // type is added to GROUP_ALL_LIST without a matching case.
                    default:
                        throw new Exception("Invalid deckType. " + deckType);
                }

                if (isValid)
                {
                    validTypeList.Add(deckType);
                }
            });

            return validTypeList;
        }

        /// <summary>
        /// The result is added to a list of ISelectMenuInfo, so RadioButtonInfo must implement that
        /// interface.
        /// </summary>
        private static RadioButtonInfo CreateInfo(string title, bool isChecked)
        {
            RadioButtonInfo info = new RadioButtonInfo(title, isChecked);
            return info;
        }
    }
}
