/*
 * A box of cards that can be indexed and enumerated, can find a card's index by unique id, and can
 * check for a tribe.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System.Collections.Generic;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardBox : IEnumerable
    {
        ImmutableCardModel this[int index] { get; }
        IEnumerable<ImmutableCardModel> Cards { get; }
        bool ExistTargetTribe(Tribe tribe);
        int SearchIndexByUqId(string uqId);
    }
}
