/*
 * PvP campaign kinds, NETCAFE or OTHELLONIAN, with UNKNOWN at 0.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum PvPCampaignType
    {
        UNKNOWN,
        NETCAFE,
        OTHELLONIAN,
    }
}
