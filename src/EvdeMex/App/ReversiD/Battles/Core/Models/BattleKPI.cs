/*
 * Gathers battle statistics for one side: one CharaStats per card, keyed by the card's UqId, plus
 * turn, corner, stamp, flip and per-turn special-damage totals. During the battle, callers pass a
 * card UqId to the instance methods. The per-card methods check ValidateRegister first, so unknown
 * or empty ids are ignored. AddBattleKPI stores a Clone in the static AllBattleKPIs under a
 * wave/retry key, so later additions to the live object's dictionaries and counters don't change
 * that snapshot. ClearBattleKPIs empties the store.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class BattleKPI
    {
        /// <summary>
        /// Static, so snapshots are shared across every instance; the JsonConstructor below also
        /// overwrites this shared dictionary with the one it reads, when it reads one.
        /// </summary>
        [JsonProperty]
        public static Dictionary<string, BattleKPI> AllBattleKPIs { get; private set; }

        public string LeaderCardId { get; private set; }

        public Region PlayersRegion { get; private set; }

        public int PlayerTurnCount { get; private set; }

        public FlipCounter FlipCounter { get; private set; }

        public int AquiredCornerCount { get; private set; }

        public int StampCount { get; private set; }

        [JsonProperty]
        public Dictionary<string, CharaStats> AllCharaStats { get; private set; }

        public Dictionary<int, int> SpecialDamages { get; private set; }
        

        static BattleKPI()
        {
            AllBattleKPIs = new Dictionary<string, BattleKPI>();
        }

        /// <summary>
        /// Builds one CharaStats per deck card, plus one for the helper if there is one.
        /// PlayersRegion keeps its default until SetRegion is called.
        /// </summary>
        public BattleKPI(IDeck deck, FlipCounter flipCounter)
        {
            FlipCounter = flipCounter;
            AllCharaStats = new Dictionary<string, CharaStats>();
            SpecialDamages = new Dictionary<int, int>();

            if (deck == null)
            {
                // With no deck, the map holds two entries with null cards, and ToString renders
                // each of them as an empty string.
                AllCharaStats.Add("avoid null ref1", new CharaStats(null));
                AllCharaStats.Add("avoid null ref2", new CharaStats(null));
                LeaderCardId = string.Empty;
                return;
            }

            // Replaces the empty map created above, and throws ArgumentException if two cards
            // share a UqId.
            AllCharaStats = deck.Cards.ToDictionary(card => card.UqId, card => new CharaStats(card));

            // The helper is searched in AllCards, not Cards. Add throws ArgumentException if the
            // helper's UqId is already a key.
            var helper = deck.AllCards.FirstOrDefault(card => card.IsHelper);

            if (helper != null)
            {
                AllCharaStats.Add(helper.UqId, new CharaStats(helper));
            }

            // Stores the leader's Id, not its UqId. Without a leader card, LeaderCardId stays
            // null.
            var leaderCard = deck.Cards.FirstOrDefault(card => card.IsLeader);

            if (leaderCard != null)
            {
                LeaderCardId = leaderCard.Id;
            }
        }

        /// <summary>
        /// Json.NET matches these parameters to properties by name. A null allBattleKPIs leaves the
        /// shared dictionary unchanged.
        /// </summary>
        [JsonConstructor]
        public BattleKPI(Dictionary<string, BattleKPI> allBattleKPIs, string leaderCardId, Region playersRegion, int playerTurnCount, FlipCounter flipCounter, int aquiredCornerCount, int stampCount, Dictionary<string, CharaStats> allCharaStats, Dictionary<int, int> specialDamages)
        {
            if (allBattleKPIs != null)
            {
                AllBattleKPIs = allBattleKPIs;
            }
            LeaderCardId = leaderCardId;
            PlayersRegion = playersRegion;
            PlayerTurnCount = playerTurnCount;
            FlipCounter = flipCounter;
            AquiredCornerCount = aquiredCornerCount;
            StampCount = stampCount;
            AllCharaStats = allCharaStats;
            SpecialDamages = specialDamages;
        }

        public static void AddBattleKPI(int waveId, int retryCount, BattleKPI kpi)
        {
            // For example, wave 3 and retry 1 give the key "3_1". A second call with the same pair
            // is ignored, so the first snapshot is kept.
            var key = string.Format("{0}_{1}", waveId, retryCount);
            if (!AllBattleKPIs.ContainsKey(key))
            {
                AllBattleKPIs.Add(key, kpi.Clone());
            }
        }

        public static void ClearBattleKPIs()
        {
            AllBattleKPIs.Clear();
        }

        public BattleKPI Clone()
        {
            // Passing a null deck yields an empty LeaderCardId, which is not copied over. The
            // initializer then replaces the two null-card entries with clones of this object's
            // stats.
            return new BattleKPI(null, FlipCounter.Clone())
            {
                AllCharaStats = AllCharaStats.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Clone()),
                SpecialDamages = SpecialDamages.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                PlayerTurnCount = PlayerTurnCount,
                AquiredCornerCount = AquiredCornerCount,
                StampCount = StampCount,
                PlayersRegion = PlayersRegion,
            };
        }

        public override string ToString()
        {
            const string dump = "[KPI]\n    LeaderCardId:       {0}\n    AquiredCornerCount: {1}\n    StampCount:         {2}\n    ----------------------------\n    {3}";
            // Aggregate without a seed throws InvalidOperationException when AllCharaStats is
            // empty. Otherwise it joins the entries with a newline and an indent.
            var statsDump = AllCharaStats.Values.Select(stats => stats.ToString()).Aggregate((a, b) => string.Format("{0}\n    {1}", a, b));
            return string.Format(dump, LeaderCardId, AquiredCornerCount, StampCount, statsDump);
        }

        public IEnumerable<CharaStats> Trim()
        {
            // The filter is evaluated lazily, and it keeps only the stats whose TurnCount was set
            // to a nonzero value by SetElapsedTime.
            return AllCharaStats.Values.Where(s => s.TurnCount != 0);
        }

        public bool ValidateRegister(string uqid)
        {
            // IsNullOrEmpty runs before ContainsKey because ContainsKey throws
            // ArgumentNullException on a null key.
            return AllCharaStats != null && !string.IsNullOrEmpty(uqid) && AllCharaStats.ContainsKey(uqid);
        }

        public void SetRegion(Region region)
        {
            PlayersRegion = region;
        }

        public void SetElapsedTime(string uqid, float elapsedTime, int turnCount)
        {
            if (!ValidateRegister(uqid))
            {
                return;
            }
            var stats = AllCharaStats[uqid];
            // Converts seconds to milliseconds and truncates, so 1.2345 becomes 1234. This
            // overwrites the earlier value instead of adding to it.
            stats.SetElapsedTime(((int)(elapsedTime * 1000)), turnCount);
        }

        public void AddPhysicsDamage(string uqid, float damage)
        {
            if (!ValidateRegister(uqid))
            {
                return;
            }

            if (AllCharaStats.ContainsKey(uqid))
            {
                AllCharaStats[uqid].AddPhysicsDamage(damage);
            }
        }

        public void AddSkillDamage(string placedCharaUqid, ISkill skill, float damage)
        {
            if (skill == null)
            {
                return;
            }

            string uqid = skill.UqId;
            if (!ValidateRegister(uqid))
            {
                return;
            }

            // The damage is credited to the card that owns the skill.
            AllCharaStats[skill.UqId].AddSkillDamage(skill, damage);

            // For a non-primary skill, the placed card also receives the same damage as
            // combo-trigger damage, so that amount is counted under two cards. If the placed id is
            // unknown, only the owner is credited.
            if (!skill.IsPrimary)
            {
                if (!ValidateRegister(placedCharaUqid))
                {
                    return;
                }

                AllCharaStats[placedCharaUqid].AddComboTriggerDamage(damage);
            }
        }

        public void CountAquiredCorners(IBoard board, Region playerRegion)
        {
            if (board == null)
            {
                return;
            }

            // The count is recomputed from the board on each call instead of being incremented. A
            // null board leaves the previous count in place.
            AquiredCornerCount = board.FilledCells.Count(cell => cell.IsCorner && cell.Region == playerRegion);
        }

        public void AddStampCount()
        {
            ++StampCount;
        }

        public void AddCellTypePiecePlaced(string uqid, ICell cell)
        {
            if (!ValidateRegister(uqid))
            {
                return;
            }

            if (AllCharaStats.ContainsKey(uqid))
            {
                AllCharaStats[uqid].AddCellTypePiecePlaced(cell);
            }
        }

        public void AddTurnCount()
        {
            ++PlayerTurnCount;
        }

        public void AddSpecialDamage(int turn, ModelVisitor mVisitor)
        {
            // Only damage from the player's own turns is recorded.
            if (mVisitor.TurnRegion != PlayersRegion)
            {
                return;
            }
            // The cast truncates the value. For example, turn 5 receiving 120 and then 30 ends
            // with 150.
            int damage = (int)mVisitor.DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION);
            if (SpecialDamages.ContainsKey(turn))
            {
                SpecialDamages[turn] += damage;
            }
            else
            {
                SpecialDamages.Add(turn, damage);
            }
        }

        /// <summary>
        /// Overwrites the flip, corner and stamp values directly, so tests can set them without
        /// playing a battle.
        /// </summary>
        public void SetterForTest(List<FlipCountVO> flipCount, int aquiredCornerCount, int stampCount)
        {
            FlipCounter.SetterForTest(flipCount);
            AquiredCornerCount = aquiredCornerCount;
            StampCount = stampCount;
        }
    }
}
