using System;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Deck plate of the leader change screen: a tap on a card makes it the leader, so the deck's
    /// menu stays off.
    /// </summary>
    public class DeckViewLeader : DeckView
    {
        public DeckViewLeader(Action<DeckView, ImmutableCardModel, bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback) : base(selectCardCallback, selectDeckCardSortCallback, null)
        {
        }

        protected override bool HideMaxCost
        {
            get { return true; }
        }
    }
}
