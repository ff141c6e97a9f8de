/*
 * Runs the placement steps of a turn: 3A registers the played card's attack and buffs, 3D creates
 * the placed piece's skill and sets routing flags on the RoutingVisitor, 3F and 3I fire the skills
 * the base lookup yields for them, and 3H applies the effect of the cell the piece stands on.
 * Every state stops early on a pass traverse. Where a conditional state caches something on the
 * RoutingVisitor in HasToBeExec (a skill list in 3F, a reason in 3H), Exec acts on that cached
 * value. So the check must run first on the same visitor.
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
    /// 3A : 駒配置
    /// The piece is on the board (the board put it and found the lines to flip); the attack of its
    /// card and the buffs it brings from the backstage are registered.
    /// </summary>
    class TurnState_3A : TurnState
    {
        public TurnState_3A() : base("3A", "駒配置") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Nothing is registered on a pass or when no card was played, so none of the three
            // registrations below happen in that case.
            if (mVisitor.IsPassTraverse || mVisitor.Card == null)
            {
                return;
            }
            // The card's starting attack is registered first, then the backstage enhancement, then
            // the placed piece's buffs and debuffs, always in this order.
            mVisitor.RegisterATK(mVisitor.ATK_Init);
            mVisitor.RegisterBackstageEnhance();
            mVisitor.RegisterPlacedPieceBuffDebbuff();
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_3A()); }
    }

    /// <summary>
    /// 3D : 配置スキル
    /// The skill of the piece put is born: it is registered where it fires and dies.
    /// </summary>
    class TurnState_3D : TurnState
    {
        public TurnState_3D() : base("3D", "配置スキル") { }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            if (mVisitor.IsPassTraverse)
            {
                return;
            }
            // The flags below read PlacedSkill, so they must be set after this creation step. When
            // PlacedSkill stays null, all three flags come out false.
            CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, mVisitor.TurnRegion);
            visitor.CanInvokePlacedSkill = mVisitor.PlacedSkill != null;
            visitor.IsPlacedSkillTrap = mVisitor.PlacedSkill != null && mVisitor.PlacedSkill.IsTrap;
            // True only for a trap placed when it is not the player's turn. For example, a trap
            // skill on the opponent's move gives true, and the same skill on the player's move
            // gives false.
            visitor.PlacedTrapInOpponentTurn = visitor.IsPlacedSkillTrap && !mVisitor.IsPlayersTurn;
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_3D()); }
    }

    /// <summary>3F : 召喚・不死（配置時）</summary>
    class TurnState_3F : TurnState
    {
        public TurnState_3F() : base("3F", "召喚（配置時）") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }
            // The list is kept on the visitor so that Exec fires exactly the skills this check
            // found, without looking them up again.
            visitor.Invoked_3F = GetInvokableSkills(visitor, mVisitor);
            return visitor.Invoked_3F.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(visitor.Invoked_3F, visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_3F()); }
    }

    /// <summary>
    /// 3H : マス効果
    /// The cell the piece was put on: a tribe bonus of the card's tribe (or a character buff)
    /// raises the attack, a heal cell heals, a damage cell hurts the side that put it.
    /// </summary>
    class TurnState_3H : TurnState
    {
        public TurnState_3H() : base("3H", "マス効果") { IsConditional = true; }

        /// <summary>
        /// A cell counts for the side when its owner is BOTH, that side, or UNKNOWN. A cell owned
        /// only by the other side gives nothing.
        /// </summary>
        private static bool IsOwnedBy(ICell cell, Region region)
        {
            return cell.SpecialCellOwner == Region.BOTH || cell.SpecialCellOwner == region || cell.SpecialCellOwner == Region.UNKNOWN;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Reset first, so a reason left by an earlier check never reaches Exec when this check
            // returns false early.
            visitor.Invoke_3H_Reason = Reason.UNKNOWN;
            if (mVisitor.IsPassTraverse || mVisitor.FLines == null || mVisitor.FLines.Head == null || mVisitor.Card == null)
            {
                return false;
            }
            // FLines.Head holds the location of the piece just put, so this is the cell it stands
            // on. A missing cell ends the check with false.
            var cell = mVisitor.Board.GetCellByLocation(mVisitor.FLines.Head.Location);
            if (cell == null || !IsOwnedBy(cell, mVisitor.TurnRegion))
            {
                return false;
            }
            // The branches are ordered and only the first match counts. A tribe bonus of ALL beats
            // everything, and a tribe matching the card beats any special cell type. So a HEAL
            // cell that also matches the card's tribe gives only the tribe bonus.
            if (cell.TribeBonus == Tribe.ALL)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_CHARA_BUFF;
            }
            else if (cell.TribeBonus != Tribe.UNKNOWN && cell.TribeBonus == mVisitor.Card.Tribe)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_TRIBE;
            }
            else if (cell.SpecialCellType == SpecialCellType.HEAL)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_HEAL;
            }
            else if (cell.SpecialCellType == SpecialCellType.DMG_A)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_A;
            }
            else if (cell.SpecialCellType == SpecialCellType.DMG_B)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_DMG_B;
            }
            else if (cell.SpecialCellType == SpecialCellType.SAVOID)
            {
                visitor.Invoke_3H_Reason = Reason.HAS_CELL_SAVOID;
            }
            return visitor.Invoke_3H_Reason != Reason.UNKNOWN;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Acts on the reason stored by HasToBeExec, so that check must run before this on the
            // same visitor.
            switch (visitor.Invoke_3H_Reason)
            {
                case Reason.HAS_CELL_CHARA_BUFF:
                    mVisitor.AddBonusByCharaBuffCell();
                    break;
                case Reason.HAS_CELL_TRIBE:
                    mVisitor.AddBonusByTribeCell();
                    break;
                case Reason.HAS_CELL_HEAL:
                    mVisitor.AddHealByCellBonus();
                    break;
                case Reason.HAS_CELL_DMG_A:
                    mVisitor.AddDMGByCellDMG_A();
                    break;
                case Reason.HAS_CELL_DMG_B:
                    mVisitor.AddDMGByCellDMG_B();
                    break;
            }
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_3H()); }
    }

    /// <summary>3I : 配置時トラップ</summary>
    class TurnState_3I : TurnState
    {
        public TurnState_3I() : base("3I", "配置時トラップ") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Skips on a pass and otherwise leaves the decision to the base check. Exec asks for
            // the invokable skills again instead of using a cached list.
            return !mVisitor.IsPassTraverse && base.HasToBeExec(visitor, mVisitor);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            InvokeAll(GetInvokableSkills(visitor, mVisitor), visitor, mVisitor, stateMachine);
        }

        public override TurnState Clone() { return CloneInternal(new TurnState_3I()); }
    }
}
