namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// What an expression on a number changes: the attack (shown in the damage style) or
    /// anything else (shown in the energy style). Its values line up with ExpressionType's.
    /// </summary>
    public enum ModifyType
    {
        ATTACK,
        OTHER,
    }
}
