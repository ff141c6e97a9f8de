/*
 * Reasons deck master is disabled: too few god, demon or dragon cards.
 */
namespace  EvdeMex.App.ReversiD.Common.Essentials
{
    public enum DeckMasterDisableReason
    {
        UNKNOWN,
        SHORT_GOD,
        SHORT_DEMON,
        SHORT_DRAGON
    };
}
