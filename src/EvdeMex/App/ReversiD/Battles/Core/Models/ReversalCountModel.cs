using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 逆転回数
    /// How many times the player came back: the turns after which the player's HP share, behind
    /// the opponent's before the turn, is ahead of it.
    /// </summary>
    public class ReversalCountModel
    {
        [JsonProperty] public int SimpleCount { get; private set; }

        public ReversalCountModel()
        {
        }

        public ReversalCountModel Clone()
        {
            return new ReversalCountModel { SimpleCount = SimpleCount };
        }

        public void Update(float playerRateBefore, float opponentRateBefore, float playerRateAfter, float opponentRateAfter)
        {
            if (playerRateBefore < opponentRateBefore && playerRateAfter > opponentRateAfter)
            {
                SimpleCount++;
            }
        }
    }
}
