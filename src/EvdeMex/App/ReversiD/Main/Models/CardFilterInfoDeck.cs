/*
 * Filters cards by membership in the decks of one deck type, with one selectable item per deck in
 * the given list. The deck type supplies both the menu title and a component of each item's
 * persistence key.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using StringRes = EvdeMex.App.ReversiD.Common.Constants.StringResource;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoDeck : AbstractFilterInfo<ImmutableCardModel>
    {
        public DeckType Type { get; private set; }
        public ICardDeckList DeckList { get; private set; }

        public CardFilterInfoDeck(string persistatnGroup, ICardDeckList deckList) : base(persistatnGroup)
        {
            // Null is rejected outright, so callers have to check optional deck lists before
            // building this filter.
            if (deckList == null) {
                throw new System.Exception("DeckList is null");
            }
            this.First = CreateFirst(DeckHelper.GetDeckTypeName(deckList.Type));
            Type = deckList.Type;
            DeckList = deckList;
            for (var i = 0; i < DeckList.DeckCount; i++) {
                // Empty decks are still given an item, so that indices keep matching DeckList
                // positions, but they are created with mayShow set to false.
                var mayShow = !DeckList[i].IsEmpty();
                SecondList.Add(CreateSecond(i, mayShow));
            }
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            List<ICardDeck> deckList = null;
            var indexList = GetCheckedIndexList();
            // When no decks are checked, an empty deck list is passed on, and FilterByDeck decides
            // what that returns.
            if (indexList.Count == 0) {
                deckList = new List<ICardDeck>();
            } else {
                deckList = new List<ICardDeck>();
                indexList.ForEach((index) => deckList.Add(DeckList[index]));
            }
            return CardBoxMultiFilterHelper.FilterByDeck(allCards, deckList);
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.DeckTypeAt(Type);
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            return SelectMenuIconFactory.DeckAt(DeckList[index]);
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            // The deck type is included because every deck filter in a set shares the same prefix.
            // Deck No 1 under NORMAL and deck No 1 under CUP therefore get different suffixes.
            return Type.ToString() + "_" + DeckList[index].No;
        }

        protected override string GetSecondTitle(int index)
        {
            return DeckList[index].DeckName;
        }
    }
}
