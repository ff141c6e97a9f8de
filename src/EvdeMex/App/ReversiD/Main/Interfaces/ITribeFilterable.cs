/*
 * Exposes the tribes of main rewards as TribeFilter values so they can be filtered.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ITribeFilterable
    {
        TribeFilter[] MainRewardTribes { get; }
    }
}
