namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// Why a card cannot be chosen; OK (also named NONE and ENABLE) when it can.
    /// </summary>
    public enum CardDisableReason
    {
        OK,
        NONE = OK,
        ENABLE = OK,
        BUSY,
        DECK,
        DECK_MASTER,
        EVOLUTION_TARGET,
        FAVORITE,
        LEADER,
        MAX_COST,
        MAX_LEVEL,
        MAX_SELECTED,
        MISMATCH_ITEM,
        POWERUP_TARGET,
        PROTECTED,
        REINFORCE_CARDTYPE,
        SAME_CARD_LIMIT,
        SHORT_GOLD,
        USELESS,
    }
}
