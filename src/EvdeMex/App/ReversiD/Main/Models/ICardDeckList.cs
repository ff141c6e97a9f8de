using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardDeckList : IEnumerable
    {
        CardDeckModel this[int index] { get; }
        int DeckCount { get; }
        DeckType Type { get; }
    }
}
