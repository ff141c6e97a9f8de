using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ITribeFilterable
    {
        TribeFilter[] MainRewardTribes { get; }
    }
}
