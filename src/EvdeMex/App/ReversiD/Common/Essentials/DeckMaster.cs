/*
 * Deck master styles; NONE, NULL, Empty and ALL are all aliases of UNKNOWN, 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum DeckMaster
    {
        UNKNOWN,
        COMBINATION,
        CONTROL,
        BEATDOWN,
        DECK,
        NONE = UNKNOWN,
        NULL = UNKNOWN,
        Empty = UNKNOWN,
        ALL = UNKNOWN,
    };
}
