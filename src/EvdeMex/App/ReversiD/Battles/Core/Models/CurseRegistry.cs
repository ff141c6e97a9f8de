using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Utils.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 呪い
    /// The curses that hit the side taking the turn: each curse skill (by its uqid) with the
    /// backstage card it sits on and its damage. The dragon scale of the cursed side lowers it.
    /// </summary>
    public class CurseRegistry : IGetCursed
    {
        private class Entry
        {
            public string SkillUqId;
            public string CardUqId;
            public int Dmg;
            public bool IsSimulation;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private readonly float _dragonScale;

        public CurseRegistry(float dragonScale)
        {
            _dragonScale = dragonScale;
        }

        public void Register(string curseUqId, string cardUqId, int curseDmg, bool isSimulation)
        {
            _entries.RemoveAll(e => e.SkillUqId == curseUqId && e.CardUqId == cardUqId);
            _entries.Add(new Entry { SkillUqId = curseUqId, CardUqId = cardUqId, Dmg = curseDmg, IsSimulation = isSimulation });
        }

        public bool HasCursed()
        {
            return _entries.Count > 0;
        }

        public bool HasCursed(string skillUqId)
        {
            return _entries.Any(e => e.SkillUqId == skillUqId);
        }

        public int GetTotalCurseDmg()
        {
            return _entries.Sum(e => e.Dmg);
        }

        public int GetCurseDmg_WithDragonScale(string curseSkillUqId)
        {
            return STMath.RoundToInt(_entries.Where(e => e.SkillUqId == curseSkillUqId).Sum(e => e.Dmg) * _dragonScale);
        }

        public int GetTotalCurseDmg_WithDragonScale()
        {
            return STMath.RoundToInt(GetTotalCurseDmg() * _dragonScale);
        }

        /// <summary>
        /// The uqids of the curse skills sitting on a backstage card.
        /// </summary>
        public List<string> GetCurseOwnerUqIds(string backStageUqId)
        {
            return _entries.Where(e => e.CardUqId == backStageUqId).Select(e => e.SkillUqId).Distinct().ToList();
        }

        public void UnRegister(string curseSkillUqId)
        {
            _entries.RemoveAll(e => e.SkillUqId == curseSkillUqId);
        }
    }
}
