using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターン開始
    /// </summary>
    class TurnState_Start : TurnState
    {
        public TurnState_Start() : base("START", "ターン開始") { }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_Start());
        }
    }

    /// <summary>
    /// ターン終了
    /// The skills whose life ends here die, the skills born at the end of a turn (those that are
    /// not put with a piece) are made, and the dead skills leave every state.
    /// </summary>
    class TurnState_End : TurnState
    {
        public TurnState_End() : base("END", "ターン終了") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // The skills that die now are those whose side's turn it was.
            KillingSkills.Where(skill => skill.Region == mVisitor.TurnRegion).ToList().ForEach(skill => skill.IsDead = true);
            KillingSkills.RemoveAll(skill => skill.IsDead);

            CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, mVisitor.TurnRegion);

            stateMachine.AllStates.ForEach(state =>
            {
                state.InvokingSkills.RemoveAll(skill => skill.IsDead);
                state.KillingSkills.RemoveAll(skill => skill.IsDead);
            });
            stateMachine.AllSkills.RemoveAll(skill => skill.IsDead);

            mVisitor.UpdateProtectionCounterValue();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_End());
        }
    }
}
