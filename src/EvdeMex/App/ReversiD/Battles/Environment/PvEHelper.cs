using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    /// <summary>
    /// The helper another player lends to a quest: who it is and the card it brings.
    /// </summary>
    public class PvEHelper
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public ulong ID { get; set; }
        public int WonCount { get; set; }
        public int Rank { get; set; }
        public IBattleCard HelperCard { get; set; }
        public bool IsFriend { get; set; }
    }
}
