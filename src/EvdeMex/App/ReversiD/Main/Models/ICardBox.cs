using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using SimpleJSON;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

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
