/*
 * Deck assist modes, one for each deck context such as class match, cup or tower.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum DeckAssistType
    {
        UNKNOWN,
        NORMAL,
        MAX_COST,
        CLASS_MATCH,
        CUP,
        DECK_MASTER,
        CUSTOM,
        TOWER,
    };
}
