using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD
{
    /// <summary>
    /// Deck helpers shared by the deck screens and models: names of deck types, the last used deck
    /// of each list (kept in UserPrefs and on the list), and the stats a deck type's rules give a
    /// card (cost cuts and element corrections).
    /// </summary>
    public static class DeckHelper
    {
        //----------------------------------------------
        // Deck types
        //----------------------------------------------
        public static string GetDeckTypeName(DeckType deckType)
        {
            switch (deckType)
            {
                case DeckType.NORMAL: return "一般編組";
                case DeckType.CUP: return "獎杯戰編組";
                case DeckType.TRIAL_DECK: return "體驗編組";
                case DeckType.CLASS_MATCH: return "階級對戰編組";
                case DeckType.TOWER: return "塔編組";
            }
            return "編組";
        }

        public static string GetDeckTypeShortName(DeckType deckType)
        {
            switch (deckType)
            {
                case DeckType.NORMAL: return "一般";
                case DeckType.CUP: return "獎杯戰";
                case DeckType.TRIAL_DECK: return "體驗";
                case DeckType.CLASS_MATCH: return "階級對戰";
                case DeckType.TOWER: return "塔";
            }
            return string.Empty;
        }

        /// <summary>
        /// Trial decks are given by the server and cannot be edited.
        /// </summary>
        public static bool EditableDeckType(DeckType deckType)
        {
            return deckType != DeckType.TRIAL_DECK && deckType != DeckType.UNKNOWN;
        }

        /// <summary>
        /// Any deck other than the normal one follows its own rules.
        /// </summary>
        public static bool IsSpecialDeck(DeckType deckType)
        {
            return deckType != DeckType.NORMAL;
        }

        public static string GetStockDeckSortTitle(StockDeckSort sort)
        {
            switch (sort)
            {
                case StockDeckSort.SAVE_DATE: return "保存日期順";
                case StockDeckSort.FAVORITE: return "最愛優先";
                case StockDeckSort.TRIBE: return "屬性順";
                case StockDeckSort.LEADER: return "隊長順";
                case StockDeckSort.SAVED_GROUP: return "保存群組順";
                case StockDeckSort.ALPHABET: return "名稱順";
            }
            return string.Empty;
        }

        /// <summary>
        /// The content area below the navigation bar and above the tab bar.
        /// </summary>
        public static Rect GetStandardDisplayRect()
        {
            return LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
        }

        //----------------------------------------------
        // Last used deck
        //----------------------------------------------
        /// <summary>
        /// The trial list is shown first when the last deck used was a trial deck and there are
        /// trial decks; otherwise the player's own decks.
        /// </summary>
        public static DeckType GetDisplayDeckType(CardDeckListModel trialDeckList)
        {
            if (trialDeckList != null && trialDeckList.DeckCount > 0 && UserPrefs.GetLastUseDeckType() == DeckType.TRIAL_DECK)
            {
                return DeckType.TRIAL_DECK;
            }
            return DeckType.NORMAL;
        }

        /// <summary>
        /// The 1-based number of the last deck used in the list: for trial decks the one whose
        /// trial id was saved last, otherwise the list's last used number; kept within the list.
        /// </summary>
        public static int GetLastDeckNo(CardDeckListModel deckList)
        {
            if (deckList == null || deckList.DeckCount == 0)
            {
                return 1;
            }
            int deckNo = deckList.LastUseDeckNo;
            if (deckList.IsTrial)
            {
                var trialDeckId = UserPrefs.GetLastUseTrialDeckId();
                for (int i = 0; i < deckList.DeckCount; i++)
                {
                    if (deckList[i].TrialDeckId == trialDeckId)
                    {
                        deckNo = i + 1;
                        break;
                    }
                }
            }
            return Math.Max(1, Math.Min(deckNo, deckList.DeckCount));
        }

        public static void SaveLastUseDeckNo(CardDeckListModel deckList, int deckNo)
        {
            if (deckList == null)
            {
                return;
            }
            UserPrefs.SaveLastUseDeckNo(deckList.Type.ToString(), deckNo);
            UserPrefs.SaveLastUseDeckType(deckList.Type);
            deckList.ChangeLastUseDeckNo(deckNo);
        }

        public static void SaveLastUseTrialDeckId(string trialDeckId)
        {
            UserPrefs.SaveLastUseTrialDeckId(trialDeckId);
            UserPrefs.SaveLastUseDeckType(DeckType.TRIAL_DECK);
        }

        //----------------------------------------------
        // Stats under a deck type's rules
        //----------------------------------------------
        /// <summary>
        /// The cost cut of the first rule that fits the card: a rule fits when its card id (if
        /// any) is the card's, its rarity (if any) is the card's and its type (if not 0) is the
        /// card's type. A positive cut makes the card cheaper, a negative one dearer.
        /// </summary>
        public static int GetCostCut(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            if (info == null || info.CostCuts == null || card == null)
            {
                return 0;
            }
            foreach (var costCut in info.CostCuts)
            {
                if (costCut.CardId != null && costCut.CardId != card.Id) continue;
                if (costCut.Rarity != Rarity.UNKNOWN && costCut.Rarity != card.Rarity) continue;
                if (costCut.Type != 0 && costCut.Type != card.CardType) continue;
                return costCut.CostCut;
            }
            return 0;
        }

        public static int GetSpecialCost(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            return Math.Max(0, card.Cost - GetCostCut(info, card));
        }

        public static int GetSpecialHP(IElementCorrection elementCorrection, ImmutableCardModel card)
        {
            if (elementCorrection == null)
            {
                return card.HP;
            }
            float coefficient = 1f;
            switch (card.Tribe)
            {
                case Tribe.GOD: coefficient = elementCorrection.GodHPCoefficient; break;
                case Tribe.DEMON: coefficient = elementCorrection.EvilHPCoefficient; break;
                case Tribe.DRAGON: coefficient = elementCorrection.DragonHPCoefficient; break;
            }
            return (int)Math.Round(card.HP * coefficient);
        }

        public static int GetSpecialATK(IElementCorrection elementCorrection, ImmutableCardModel card)
        {
            if (elementCorrection == null)
            {
                return card.ATK;
            }
            float coefficient = 1f;
            switch (card.Tribe)
            {
                case Tribe.GOD: coefficient = elementCorrection.GodAttackCoefficient; break;
                case Tribe.DEMON: coefficient = elementCorrection.EvilAttackCoefficient; break;
                case Tribe.DRAGON: coefficient = elementCorrection.DragonAttackCoefficient; break;
            }
            return (int)Math.Round(card.ATK * coefficient);
        }
    }
}
