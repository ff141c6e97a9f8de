namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Premium kind of a gacha.
    /// </summary>
    public enum GachaPremiumType
    {
        NotPremium,
        FreePremium,
        PaidPremium,
        OnceFreePremium,
        DreamPack,
    }
}
