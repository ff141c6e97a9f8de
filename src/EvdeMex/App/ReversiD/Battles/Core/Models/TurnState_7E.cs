/*
 * Unless the traversal is a pass, marks every skill in KillingSkills dead and has the visitor
 * remove the piece protections and piece counters that TurnState_7D recorded as failed.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    internal class TurnState_7E : TurnState
    {
        public TurnState_7E() : base("7E", "相手HPバー更新（ダメージ）")
        {
        }

        internal override void Exec(
            RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // On a pass traversal, killing skills stay alive and the failed lists are left
            // untouched.
            if (mVisitor.IsPassTraverse) return;

            KillingSkills.ForEach(skill => { skill.IsDead = true; });

            visitor.RemoveFailedPieceProtections();
            visitor.RemoveFailedPieceCounters();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_7E());
        }
    }
}
