/*
 * Declares a factory that makes an ICard from a summon's JSON node.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface ISummonedCardFactory
    {
        ICard Create(JSONNode summonJson);
    }
}
