namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Why a battle cannot start; OK (also named NONE) when it can.
    /// </summary>
    public enum BattleDisableReason
    {
        OK,
        NONE = OK,
        EXIST_UNCOMPLETE_CPU_BATTLE,
        PVP_PENALTY_RESULT,
        PVP_PENALTY_NOW,
        STAMINA_SHORT,
        MAX_BOX_SLOT,
        STAMINA_CONSUMED,
    }
}
