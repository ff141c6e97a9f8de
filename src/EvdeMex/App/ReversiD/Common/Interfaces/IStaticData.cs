/*
 * Declares read access to card types as a SimpleJSON node.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IStaticData
    {
        JSONNode CardTypeString { get; }
    }
}
