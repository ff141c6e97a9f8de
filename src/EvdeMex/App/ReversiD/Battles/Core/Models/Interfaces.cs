/*
 * Declares battle model contracts: a check for whether a damage entry takes part in a calculation,
 * the TraverseContext flags, curse lookups per side, curse registration keyed by unique ids, an HP
 * model with an expandable total, and a filter that narrows cells around a center for a skill
 * region.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public interface IDamageCalculationContext
    {
        bool ShouldBeCalc(IDamageValue dmg);
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Each member is a distinct bit, so contexts combine with |; for example NORMAL | PUTTING is
    /// 0x21 and can be tested with &amp; or HasFlag. No member is zero, so default(TraverseContext)
    /// matches no named value.
    /// </summary>
    [Flags]
    public enum TraverseContext
    {
        NORMAL = 0x01,               // 通常のプレイ下における走査
        AI_SIMULATION = 0x02,        // AI専用の走査
        PVP_AUTO_BATTLE = 0x04,      // PVPの自動バトルの走査
        WEB_SOCKET_SIMULATOR = 0x08, // WebSocketのシミュレーター
        DRAWING = 0x10,
        PUTTING = 0x20,
        PASSING = 0x40,
    }

}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public interface ICurseExtractor
    {
        CursedPiecesInfo GetAllCursedPieces();

        CursedPiecesInfo GetAllUncursedPieces();
        CurseSkillsInfo GetAllCurseSkills(IBattleCard placedCard);
        bool IsCursedSkill(ISkill skill);
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Entries are keyed by unique ids: Register takes both the curse's id and the card's id, while
    /// lookups and UnRegister take only the curse skill's id.
    /// </summary>
    public interface IGetCursed
    {
        void Register(string curseUqId, string cardUqId, int curseDmg, bool isSimulation);
        bool HasCursed(string skillUqId);
        int GetCurseDmg_WithDragonScale(string curseSkillUqId);
        int GetTotalCurseDmg_WithDragonScale();
        void UnRegister(string curseSkillUqId);
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public interface IHPModel
    {
        int CurrentHP { get; set; }
        int TotalHP { get; set; }
        int OriginalTotalHP { get; set; }
        bool IsExpandedTotalHP { get; }
        float Per { get; }
        float HPPercent { get; }
        void ExpandTotalHP(int affectedHp);
        void ResetExpandedHP();
        int RecoverHP();
        void SetOriginalTotalHP(int hp);
        IHPModel Clone();
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public interface ICellFilter
    {
        IEnumerable<ICell> Filter(
                IEnumerable<ICell> cells,
                ILocation center,
                Region skillRegion
            );
    }
}
