/*
 * Collects cell changes as skill-and-change pairs in the order they are registered, and writes
 * them onto a board later. The overload used sets the kind of change: a tribe bonus (special left
 * UNKNOWN), a special cell type (tribe left UNKNOWN), or back to a plain cell (toEmpty). Apply
 * replays the list in order, so when one cell is registered twice the later change wins.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// マス変更
    /// The cell changes the skills of a traversal reserve (a tribe bonus, a special effect or back
    /// to a plain cell), by skill in the order they came; Apply writes them to the board.
    /// </summary>
    public class CellModifyRegistroy
    {
        private readonly List<KeyValuePair<ISkill, ModificationInfo>> _infos = new List<KeyValuePair<ISkill, ModificationInfo>>();

        public CellModifyRegistroy()
        {
        }

        public void RegisterModification(ISkill skill, ICell cell, Tribe tribe, Region owner)
        {
            // Leaving special as UNKNOWN is what makes Apply treat this entry as a tribe change.
            _infos.Add(new KeyValuePair<ISkill, ModificationInfo>(skill, new ModificationInfo { cell = cell, tribe = tribe, special = SpecialCellType.UNKNOWN, owner = owner }));
        }

        public void RegisterModification(ISkill skill, ICell cell, SpecialCellType special, Region owner)
        {
            _infos.Add(new KeyValuePair<ISkill, ModificationInfo>(skill, new ModificationInfo { cell = cell, tribe = Tribe.UNKNOWN, special = special, owner = owner }));
        }

        public void RegisterModification(ISkill skill, ICell cell)
        {
            // Apply checks toEmpty first, so the tribe, special and owner fields don't matter for
            // this entry.
            _infos.Add(new KeyValuePair<ISkill, ModificationInfo>(skill, new ModificationInfo { cell = cell, tribe = Tribe.UNKNOWN, special = SpecialCellType.UNKNOWN, owner = Region.BOTH, toEmpty = true }));
        }

        public bool ContainsCell(ICell cell)
        {
            // Compared by location, so a cell from another copy of the board matches too.
            return _infos.Any(kv => kv.Value.cell.Location.Equals(cell.Location));
        }

        public List<ModificationInfo> GetInfo(ISkill skill)
        {
            return _infos.Where(kv => kv.Key == skill).Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// The changes grouped by the skill that made them.
        /// </summary>
        public List<List<ModificationInfo>> GetAllInfo()
        {
            // Groups come in the order each skill first registered: for registrations A, B, A the
            // result is [[A1, A2], [B1]].
            return _infos.GroupBy(kv => kv.Key).Select(g => g.Select(kv => kv.Value).ToList()).ToList();
        }

        public bool IsEmpty { get { return _infos.Count == 0; } }

        public void Apply(IBoard board)
        {
            foreach (var kv in _infos)
            {
                var info = kv.Value;
                // Looked up by location on the given board, so changes recorded against another
                // board copy land on this board's cells; a location not on the board is skipped.
                var cell = board.GetCellByLocation(info.cell.Location);
                if (cell == null)
                {
                    continue;
                }
                if (info.toEmpty)
                {
                    cell.RemoveTribeBonusAndSpeciaCellType();
                }
                else if (info.special != SpecialCellType.UNKNOWN)
                {
                    cell.ChangeSpecialCellType(info.special, info.owner);
                }
                else
                {
                    cell.ChangeTribeBonus(info.tribe, info.owner);
                }
            }
        }
    }
}
