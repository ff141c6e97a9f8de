/*
 * Pairs each battle slot's before and after results into ProgressVOs for the result-icon row.
 * Target marks a slot whose result changed in this match.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;

namespace EvdeMex.App.ReversiD.Views.ClassMatch {
    public class PromotionalBattleDTO
    {
        public PromotionalBattleDTO(PromotionalBattleVO before, PromotionalBattleVO result) {
            // Missing counts become 0, which gives an empty progress list. Both Progress arrays
            // must hold at least BattleTotalCount entries.
            BattleTotalCount = before.BattleTotalCount.GetValueOrDefault(0);
            NeedWinCount = before.NeedWinCount.GetValueOrDefault(0);

            ProgressList = new List<ProgressVO>();
            for (int i = 0; i < BattleTotalCount; i++) {
                ProgressList.Add(new ProgressVO(before.Progress[i], result.Progress[i]));
            }
        }

        public List<ProgressVO> ProgressList { get; private set; }
        public int BattleTotalCount { get; private set; }
        public int NeedWinCount { get; private set; }
    }

    public class ProgressVO {
        public ProgressVO(PromotionalBattleResult before,
            PromotionalBattleResult after) {
                ResultBefore = before;
                ResultAfter = after;
                // A slot going from NONE to WIN gets Target true, while an unchanged slot stays
                // false.
                Target = (before != after);
        }

        public PromotionalBattleResult ResultBefore { get; private set; }
        public PromotionalBattleResult ResultAfter { get; private set; }
        public bool Target { get; private set; }
    }
}
