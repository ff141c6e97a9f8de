/*
 * Carries before-and-after values for experience, rank, and the stamina, deck-cost, friend and
 * box-slot limits, plus a maximum rank and an experience threshold table. Instances come from the
 * JSON constructor, Create, Clone or CreateFromJSON, which maps snake_case keys onto the
 * properties. ExpTable wraps a RankUpInfo and converts between ranks and experience. It counts
 * offsets into the threshold array from Rank_Before.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Meta
{
    public class RankUpInfo
    {
        public RankUpInfo()
        {
            ExpTable = new List<int>();
        }

        /// <summary>
        /// Newtonsoft.Json binds these parameters to JSON properties by name, ignoring case, so
        /// renaming a parameter changes which property fills it.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public RankUpInfo(int exp_before, int exp_after, int rank_before, int rank_after, int stamina_before, int stamina_after, int deckCost_before, int deckCost_after, int friends_before, int friends_after, int boxSlot_before, int boxSlot_after, int maxRank, List<int> expTable)
        {
            EXP_Before = exp_before;
            EXP_After = exp_after;
            Rank_Before = rank_before;
            Rank_After = rank_after;
            Stamina_Before = stamina_before;
            Stamina_After = stamina_after;
            DeckCost_Before = deckCost_before;
            DeckCost_After = deckCost_after;
            Friends_Before = friends_before;
            Friends_After = friends_after;
            BoxSlot_Before = boxSlot_before;
            BoxSlot_After = boxSlot_after;
            MaxRank = maxRank;
            this.ExpTable = expTable;
        }

        public int EXP_Before { get; private set; }
        public int EXP_After { get; private set; }
        public int Rank_Before { get; private set; }
        public int Rank_After { get; private set; }
        public int Stamina_Before { get; private set; }
        public int Stamina_After { get; private set; }
        public int DeckCost_Before { get; private set; }
        public int DeckCost_After { get; private set; }
        public int Friends_Before { get; private set; }
        public int Friends_After { get; private set; }
        public int BoxSlot_Before { get; private set; }
        public int BoxSlot_After { get; private set; }
        public List<int> ExpTable { get; private set; }
        public int MaxRank { get; private set; }

        public static RankUpInfo Create(int exp_before, int exp_after, int rank_before, int rank_after, int stamina_before,
            int stamina_after, int deckCost_before, int deckCost_after, int friends_before, int friends_after, int boxSlot_before, int boxSlot_after, int maxRank, List<int> expTable)
        {
            return new RankUpInfo()
            {
                EXP_Before = exp_before,
                EXP_After = exp_after,
                Rank_Before = rank_before,
                Rank_After = rank_after,
                ExpTable = expTable,
                Stamina_Before = stamina_before,
                Stamina_After = stamina_after,
                DeckCost_Before = deckCost_before,
                DeckCost_After = deckCost_after,
                Friends_Before = friends_before,
                Friends_After = friends_after,
                BoxSlot_Before = boxSlot_before,
                BoxSlot_After = boxSlot_after,
                MaxRank = maxRank
            };
        }

        public RankUpInfo Clone()
        {
            // ExpTable is passed straight through, so the clone and this object share the same
            // list instance.
            return new RankUpInfo(EXP_Before, EXP_After, Rank_Before, Rank_After, Stamina_Before, Stamina_After,
                DeckCost_Before, DeckCost_After, Friends_Before, Friends_After, BoxSlot_Before, BoxSlot_After, MaxRank, ExpTable);
        }

        public static RankUpInfo CreateFromJSON(JSONNode json)
        {
            return new RankUpInfo()
            {
                EXP_Before = json["exp_before"].AsInt,
                EXP_After = json["exp_after"].AsInt,
                Rank_Before = json["rank_before"].AsInt,
                Rank_After = json["rank_after"].AsInt,
                ExpTable = json["exp_table"].AsArray.Childs.Select(s => int.Parse(s)).ToList(),
                Stamina_Before = json["max_stamina_before"].AsInt,
                Stamina_After = json["max_stamina_after"].AsInt,
                DeckCost_Before = json["max_cost_before"].AsInt,
                DeckCost_After = json["max_cost_after"].AsInt,
                Friends_Before = json["max_friend_before"].AsInt,
                Friends_After = json["max_friend_after"].AsInt,
                BoxSlot_Before = json["max_box_slot_before"].AsInt,
                BoxSlot_After = json["max_box_slot_after"].AsInt,
                MaxRank = json["max_rank"].AsInt
            };
        }

        public bool DidRankUp { get { return Rank_Before < Rank_After; } }
        /// <summary>
        /// Experience gained; going from 120 to 180 gives 60.
        /// </summary>
        public int AquiredEXP { get { return EXP_After - EXP_Before; } }
        /// <summary>
        /// Uses the rank before the change, not after, when comparing against MaxRank.
        /// </summary>
        public bool IsMaxRank { get { return Rank_Before >= MaxRank; } }

        public override string ToString()
        {
            return string.Format("RankUpInfo [exp:{0}->{1} rank:{2}->{3}]", EXP_Before, EXP_After, Rank_Before, Rank_After);
        }
    }

    public class ExpTable
    {
        private readonly int[] expTable;
        private readonly RankUpInfo RankupInfo;

        public ExpTable(RankUpInfo rankupInfo)
        {
            // Copies the list into an array at construction, so later changes to
            // RankUpInfo.ExpTable are not seen here.
            this.expTable = rankupInfo.ExpTable.ToArray();
            this.RankupInfo = rankupInfo;
        }

        public int RankToNextExp(int rank)
        {
            if (rank < 0) throw new Exception("invalid rank");
            // With Rank_Before 5 and table [100, 200, 300], rank 5 maps to index 1 (200) and rank
            // 6 to index 2 (300). Rank 7 maps to index 3, which equals the length and returns the
            // last entry, 300.
            var index = rank - RankupInfo.Rank_Before + 1;
            // Only ranks below Rank_Before - 1 reach this throw; rank Rank_Before - 1 gives index
            // 0.
            if (index < 0) throw new Exception("set invalid rank_before maybe:" + RankupInfo.Rank_Before);
            return index == expTable.Length ? expTable[expTable.Length - 1] : expTable[index];
        }

        public int ExpToRank(int exp)
        {
            if (exp < 0) throw new Exception("invalid value");

            int maxExp = expTable[expTable.Length - 1];
            // At or above the last threshold this returns the rank one step past the top entry,
            // offset from Rank_Before.
            if (exp >= maxExp) return RankupInfo.Rank_Before + expTable.Length - 1;

            // The scan starts at index 1 and stops at the first threshold not below exp; with two
            // or more entries it stops by the last one, since exp is below that entry here.
            int index = 0;
            while (expTable[++index] < exp) { }

            // Same table with Rank_Before 5: exp 150 or 200 stops at index 1 and gives 5, exp 250
            // stops at index 2 and gives 6, and entry 0 is never compared.
            return RankupInfo.Rank_Before + index - 1;
        }
    }
}
