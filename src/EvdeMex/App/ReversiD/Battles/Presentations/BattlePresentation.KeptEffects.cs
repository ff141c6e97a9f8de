using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static partial class BattlePresentation
    {
        /// <summary>
        /// A kept protection of the skill's side shows beside its HP bar.
        /// </summary>
        public static IEnumerator ShowKeepProtectionEffects(ModelVisitor mVisitor, ISkill skill)
        {
            var ui = skill.Region == mVisitor.PlayersRegion ? PlayerUI.Instance : EnemyUI.Instance;
            return ui == null ? Routine2.Empty() : ui.AddKeepProtection(skill);
        }

        /// <summary>
        /// The kept protections that died go from beside the HP bars.
        /// </summary>
        public static IEnumerator RefreshKeepProtectionEffects()
        {
            return Routine2.Parallel(
                PlayerUI.Instance == null ? Routine2.Empty() : PlayerUI.Instance.RemoveDeadProtection(),
                EnemyUI.Instance == null ? Routine2.Empty() : EnemyUI.Instance.RemoveDeadProtection());
        }

        /// <summary>
        /// The protections the avoided skills had set go (the side that avoided is isPlayers).
        /// </summary>
        private static IEnumerator RemoveProtectionEffects(RoutingVisitor visitor, ModelVisitor mVisitor, bool isPlayers)
        {
            var ui = isPlayers ? PlayerUI.Instance : EnemyUI.Instance;
            if (ui == null || mVisitor.InvokedAvoidSkills == null)
            {
                return Routine2.Empty();
            }
            return Routine2.Parallel(mVisitor.InvokedAvoidSkills
                .Where(s => s.Type == SkillType.PROTECTION)
                .Select(s => ui.RemoveKeepProtection(s)));
        }

        /// <summary>
        /// The mark of an undead side.
        /// </summary>
        public static IEnumerator ShowUndeadEffects(ModelVisitor mVisitor, ISkill skill)
        {
            return Routine2.Serial(
                Routine2.Func(() => UndeadEffect.Add(skill, skill.Region == mVisitor.PlayersRegion ? PlayerType.PLAYER : PlayerType.OPPONENT)),
                UndeadEffect.Refresh());
        }

        public static IEnumerator RefreshUndeadEffects()
        {
            return UndeadEffect.Refresh();
        }
    }
}
