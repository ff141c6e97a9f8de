namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Kind of a banner.
    /// </summary>
    public enum BannerType
    {
        UNKNOWN,
        PVP_INCENTIVE_CAMPAIGN,
    }
}
