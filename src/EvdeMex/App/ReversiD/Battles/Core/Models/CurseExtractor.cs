/*
 * Reads the live curse skills (the three curse types, not dead) from the TurnStateMachine afresh
 * on every call. It sorts both decks' backstage cards and the curses themselves by region. With no
 * state machine or no skills there are no curses, so the cursed and curse lists come back empty. A
 * missing deck gives an empty list on its side rather than failing.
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
    /// Finds the curse skills alive on the state machine and the backstage cards they hold.
    /// </summary>
    public class CurseExtractor : ICurseExtractor
    {
        private readonly TurnStateMachine _tsm;
        private readonly IDeck _deckSelf;
        private readonly IDeck _deckEnemy;

        public CurseExtractor(TurnStateMachine tsm, IDeck deck_self, IDeck deck_enemy)
        {
            _tsm = tsm;
            _deckSelf = deck_self;
            _deckEnemy = deck_enemy;
        }

        private IEnumerable<ISkill> CurseSkills
        {
            get
            {
                return _tsm == null || _tsm.AllSkills == null ? Enumerable.Empty<ISkill>() :
                    _tsm.AllSkills.Where(s => !s.IsDead && (s.Type == SkillType.CURSE || s.Type == SkillType.CURSE_BUFF || s.Type == SkillType.CURSE_DAMAGE));
            }
        }

        public bool IsCursedSkill(ISkill skill)
        {
            return skill != null && CurseSkills.Contains(skill);
        }

        private static bool IsCursed(IBattleCard card, IEnumerable<ISkill> curses)
        {
            return curses.Any(s => s.Region != card.Skill_Primary.Region);
        }

        public CursedPiecesInfo GetAllCursedPieces()
        {
            // Taken once as a list, so both sides test the same snapshot.
            var curses = CurseSkills.ToList();
            return new CursedPiecesInfo
            {
                Result_self = _deckSelf == null ? new List<IBattleCard>() : _deckSelf.BackStage.AllEntries.Where(c => curses.Any(s => s.Region != _deckSelf.Region)).ToList(),
                Result_enemy = _deckEnemy == null ? new List<IBattleCard>() : _deckEnemy.BackStage.AllEntries.Where(c => curses.Any(s => s.Region != _deckEnemy.Region)).ToList(),
            };
        }

        public CursedPiecesInfo GetAllUncursedPieces()
        {
            var cursed = GetAllCursedPieces();
            return new CursedPiecesInfo
            {
                Result_self = _deckSelf == null ? new List<IBattleCard>() : _deckSelf.BackStage.AllEntries.Except(cursed.Result_self).ToList(),
                Result_enemy = _deckEnemy == null ? new List<IBattleCard>() : _deckEnemy.BackStage.AllEntries.Except(cursed.Result_enemy).ToList(),
            };
        }

        public CurseSkillsInfo GetAllCurseSkills(IBattleCard placedCard)
        {
            var curses = CurseSkills.ToList();
            return new CurseSkillsInfo
            {
                Result_self = _deckSelf == null ? new List<ISkill>() : curses.Where(s => s.Region == _deckSelf.Region).ToList(),
                Result_enemy = _deckEnemy == null ? new List<ISkill>() : curses.Where(s => s.Region == _deckEnemy.Region).ToList(),
            };
        }
    }
}
