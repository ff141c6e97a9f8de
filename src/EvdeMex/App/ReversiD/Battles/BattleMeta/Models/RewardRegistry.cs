/*
 * Holds reward data in one process-wide instance: plain rewards, reward cards, first-time rewards
 * and rank-up details. Instance builds an empty registry on first read. Recovry swaps in a
 * registry supplied from outside, such as one rebuilt by Newtonsoft.Json through the public
 * constructor. Destroy clears the instance so the next read starts empty again.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Meta;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.BattleMeta.Models
{
    public class RewardRegistry
    {
        /// <summary>
        /// Shared instance behind Instance; null until the first read and again after Destroy.
        /// </summary>
        static RewardRegistry _instance;

        private RewardRegistry()
        {
            Rewards = new List<Reward>();
            RewardCards = new List<MutableCardModel>();
            FstTmRewards = new List<Reward>();
            RankUpInfo = new RankUpInfo();
        }

        [JsonConstructor]
        public RewardRegistry(List<Reward> rewards, List<MutableCardModel> rewardCards, List<Reward> fstTmRewards, RankUpInfo rankUpInfo)
        {
            // The JSON path goes through SetRewards, so the four values are assigned exactly as
            // passed, nulls included.
            SetRewards(rewards, rewardCards, fstTmRewards, rankUpInfo);
        }

        public static RewardRegistry Instance
        {
            get
            {
                if (_instance == null) _instance = new RewardRegistry();
                return _instance;
            }
        }

        public static void Recovry(RewardRegistry rewardRegistry)
        {
            _instance = rewardRegistry;
        }

        public static void Destroy()
        {
            _instance = null;
        }

        public List<Reward> Rewards { get; private set; }
        [JsonIgnore]
        public List<MutableCardModel> RewardCards { get; private set; }
        public List<Reward> FstTmRewards { get; private set; }
        public RankUpInfo RankUpInfo { get; set; }

        /// <summary>
        /// Replaces all four values at once; any argument left out becomes null instead of keeping
        /// its previous value, so callers must pass every part they want kept.
        /// </summary>
        public void SetRewards(List<Reward> rewards = null, List<MutableCardModel> cardRewards = null, List<Reward> fstTmRewards = null, RankUpInfo rankUpInfo = null)
        {
            Rewards = rewards;
            RewardCards = cardRewards;
            FstTmRewards = fstTmRewards;
            RankUpInfo = rankUpInfo;
        }

        public override string ToString()
        {
            // Null lists print as empty text, and a null RankUpInfo is passed to string.Format as
            // null, which also renders as empty.
            return string.Format("[RewardRegistry: Rewards={0}, RewardCards={1}, FstTmRewards={2}, RankUpInfo={3}]",
                Rewards != null ? string.Join(", ", Rewards.Select(x => x.ToString()).ToArray()) : string.Empty,
                RewardCards != null ? string.Join(", ", RewardCards.Select(x => x.ToString()).ToArray()) : string.Empty,
                FstTmRewards != null ? string.Join(", ", FstTmRewards.Select(x => x.ToString()).ToArray()) : string.Empty,
                RankUpInfo != null ? RankUpInfo.ToString() : null);
        }

    }
}
