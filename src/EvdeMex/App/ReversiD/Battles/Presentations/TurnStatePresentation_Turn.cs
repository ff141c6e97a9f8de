/*
 * Maps the turn states 2A to 5F to what the battle shows for each of them. Every class overrides
 * Presentation, reads the results of that step from the routing and model visitors, and returns a
 * routine built from BattlePresentation calls. States with nothing to show return
 * Routine2.Empty(), and subclasses reuse a parent's behaviour for states that look alike. Serial
 * runs its routines one after another and Parallel runs them together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>2A: the cards drawn come into the backstage.</summary>
    public class TurnStatePresentation_2A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // A bench already laid out takes one piece per card drawn: nothing drawn is null to UpdateBackstage.
            var entry = rVisitor.NewEntry_self ?? new List<IBattleCard>();
            // A null NewEntry_self counts as an empty draw, so the same choice between null and a
            // list applies to it.
            return BattlePresentation.UpdateBackStage(rVisitor, mVisitor, mVisitor.TurnRegion, mVisitor.PlayersRegion,
                entry.Count == 0 && mVisitor.Deck_self.BackStage.IsModified ? null : entry);
        }
    }

    /// <summary>2B: the auras of the cards that came.</summary>
    public class TurnStatePresentation_2B : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // With no auras entering, nothing is shown.
            var auras = mVisitor.EntriedAura;
            if (auras == null || auras.Count == 0)
            {
                return Routine2.Empty();
            }
            // The auras are shown for the side whose turn it is.
            return BattlePresentation.AuraEffect(auras, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT, mVisitor.PlayersRegion);
        }
    }

    /// <summary>2D, 2L, 2M: shown together with the other backstage effects at 2K.</summary>
    public class TurnStatePresentation_2D : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // These states show nothing here; 2L and 2M inherit this empty routine.
            return Routine2.Empty();
        }
    }

    public class TurnStatePresentation_2L : TurnStatePresentation_2D { }

    public class TurnStatePresentation_2M : TurnStatePresentation_2D { }

    /// <summary>2G: the heals at the start of the turn.</summary>
    public class TurnStatePresentation_2G : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            if (rVisitor.Invoked_2G == null || rVisitor.Invoked_2G.Count == 0)
            {
                return Routine2.Empty();
            }
            // Each call gets a new TimeKeeper, so the timing of these heal displays is not shared
            // with any other state.
            return BattlePresentation.CreateHealSkillDisplay(mVisitor,
                SkillDisplayPresentation.CreateSkillDisplays(rVisitor.Invoked_2G, mVisitor), new TimeKeeper(), true);
        }
    }

    /// <summary>2K: the curses, buffs, debuffs, charges, locks and confusions of the backstages.</summary>
    public class TurnStatePresentation_2K : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return BattlePresentation.AllBackStageEffects(rVisitor, mVisitor, pVisitor);
        }
    }

    /// <summary>3A: the piece comes onto the board.</summary>
    public class TurnStatePresentation_3A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            if (mVisitor.IsPassTraverse || mVisitor.Card == null)
            {
                return Routine2.Empty();
            }
            return BattlePresentation.PutPiece_Begin(mVisitor, pVisitor, mVisitor.Card);
        }
    }

    /// <summary>3D: the piece goes onto the board; the camera comes close when it brings a skill.</summary>
    public class TurnStatePresentation_3D : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            if (mVisitor.IsPassTraverse)
            {
                return Routine2.Empty();
            }
            // The piece 3A made ready goes onto the board, then the camera comes close.
            return Routine2.Serial(
                mVisitor.Card == null ? Routine2.Empty() : BattlePresentation.PutPiece_End(pVisitor, mVisitor, mVisitor.PlacedSkill),
                BattlePresentation.CameraZoom(pVisitor, mVisitor.PlacedSkill != null));
        }
    }

    /// <summary>3H: the cell's bonus or effect.</summary>
    public class TurnStatePresentation_3H : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Only the tribe cell and the character buff cell show an attack bonus; every other
            // reason goes to ShowSpecialCellFX.
            var reason = rVisitor.Invoke_3H_Reason;
            if (reason == Reason.HAS_CELL_TRIBE || reason == Reason.HAS_CELL_CHARA_BUFF)
            {
                // A character buff cell applies to every tribe, and a tribe cell shows the tribe
                // of the card being placed.
                var tribe = reason == Reason.HAS_CELL_CHARA_BUFF ? Tribe.ALL : mVisitor.Card.Tribe;
                // The shown attack is the initial ATK times the buff multiplier; for example, 100
                // × 1.5 shows 150.
                var atk = (float)mVisitor.DmgRegistry.Value(DmgType.ATK_INIT) * (float)mVisitor.DmgRegistry.Value(DmgType.BUFF_DEBUFF);
                // The bonus is shown at the cell at the head of FLines.
                return BattlePresentation.ShowTribeCellBonus(pVisitor, mVisitor.FLines.Head.Location, tribe, atk);
            }
            return BattlePresentation.ShowSpecialCellFX(pVisitor, mVisitor, reason);
        }
    }

    /// <summary>3I, 4B, 4J: nothing of their own to show.</summary>
    public class TurnStatePresentation_3I : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Returns an empty routine; 4B, 4J and 4G inherit it.
            return Routine2.Empty();
        }
    }

    public class TurnStatePresentation_4B : TurnStatePresentation_3I { }
    public class TurnStatePresentation_4J : TurnStatePresentation_3I { }

    /// <summary>4D: the buffs of the piece put raise its attack (the whole bonus with the first).</summary>
    public class TurnStatePresentation_4D : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Buffs(rVisitor.Invoked_4D, mVisitor, pVisitor);
        }

        /// <summary>
        /// Shared with 4F. A null or empty skill list shows nothing.
        /// </summary>
        protected static IEnumerator Buffs(List<ISkill> skills, ModelVisitor mVisitor, IPresentationVisitor pVisitor)
        {
            if (skills == null || skills.Count == 0)
            {
                return Routine2.Empty();
            }
            // With three buffs and a BUFF_BONUS of 1.5, the displays get 1.5, 1 and 1, in that
            // order and one after another.
            var bonus = (float)mVisitor.DmgRegistry.Value(DmgType.BUFF_BONUS);
            return Routine2.Serial(skills.Select((skill, i) => BattlePresentation.BuffDisplay(pVisitor, mVisitor, i == 0 ? bonus : 1f, skill)));
        }
    }

    /// <summary>4F: the buffs of the combos.</summary>
    public class TurnStatePresentation_4F : TurnStatePresentation_4D
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Buffs(rVisitor.Invoked_4F, mVisitor, pVisitor);
        }
    }

    /// <summary>4H: the skills avoided: the auras of the backstage, traps, combos and skills on the board.</summary>
    public class TurnStatePresentation_4H : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // A null list counts as no avoided skills.
            var avoided = mVisitor.InvokedAvoidSkills ?? new List<ISkill>();
            // All avoided auras are shown by a single AvoidAuras call, however many there are.
            // Every other avoided skill gets its own routine: traps first, then primary skills,
            // and anything else is shown as a combo. All of these run in parallel.
            return Routine2.Parallel(
                avoided.Any(skill => skill.IsAura) ? BattlePresentation.AvoidAuras(mVisitor, rVisitor) : Routine2.Empty(),
                Routine2.Parallel(avoided.Where(skill => !skill.IsAura).Select(skill =>
                    skill.IsTrap ? BattlePresentation.AvoidTrap(mVisitor, pVisitor, skill)
                    : skill.IsPrimary ? BattlePresentation.AvoidSkill(mVisitor, pVisitor, skill)
                    : BattlePresentation.AvoidComboSkill(mVisitor, pVisitor, skill))));
        }
    }

    /// <summary>5B: the skills of the flipped piece die: their status icons go.</summary>
    public class TurnStatePresentation_5B : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return StatusIconPresentation.RemoveStatusIcons(rVisitor.Invoked_5B);
        }
    }

    /// <summary>4A: the character of the piece appears; a trap the opponent put shows only its fire ball.</summary>
    public class TurnStatePresentation_4A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            if (mVisitor.IsPassTraverse || mVisitor.Card == null)
            {
                return Routine2.Empty();
            }
            // The same attack as in 3H: the initial ATK times the buff multiplier.
            var atk = (float)mVisitor.DmgRegistry.Value(DmgType.ATK_INIT) * (float)mVisitor.DmgRegistry.Value(DmgType.BUFF_DEBUFF);
            // A trap set during the opponent's turn shows only its fire ball; any other placement
            // brings out the character, with the skill flag telling Substance whether a skill was
            // placed.
            return rVisitor.PlacedTrapInOpponentTurn
                ? BattlePresentation.SetTrapByOpponent(pVisitor, atk)
                : BattlePresentation.Substance(pVisitor, mVisitor, mVisitor.PlacedSkill != null, atk);
        }
    }

    /// <summary>4C: the piece's skill fires.</summary>
    public class TurnStatePresentation_4C : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            var skill = rVisitor.Invoked_4C;
            if (skill == null)
            {
                return Routine2.Empty();
            }
            // Without a card, the character and voice ids are empty strings.
            var charId = mVisitor.Card == null ? string.Empty : mVisitor.Card.Id;
            var voiceId = mVisitor.Card == null ? string.Empty : mVisitor.Card.CharacterVoice;
            // The camera zoom is reverted only after the skill's effects have finished.
            return Routine2.Serial(
                BattlePresentation.SkillFX(pVisitor, mVisitor, skill, charId, voiceId),
                BattlePresentation.RevertCamZoom(pVisitor, skill));
        }
    }

    /// <summary>4E: a combo.</summary>
    public class TurnStatePresentation_4E : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Only the last combo recorded for 4E is shown.
            var combo = rVisitor.Invoked_4E.LastOrDefault();
            if (combo == null)
            {
                return Routine2.Empty();
            }
            // The count goes up when the routine is built, before it plays.
            pVisitor.ComboCount++;
            return BattlePresentation.Combo(pVisitor, combo, mVisitor);
        }
    }

    /// <summary>4G: the attack is set.</summary>
    public class TurnStatePresentation_4G : TurnStatePresentation_3I { }

    /// <summary>5A: the shot at the next piece, which flips.</summary>
    public class TurnStatePresentation_5A : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            if (mVisitor.IsPassTraverse || rVisitor.Flipped.Count == 0)
            {
                return Routine2.Empty();
            }
            // Each pass shows only the latest flipped cell; for example, with three cells in
            // Flipped it shows the third one, at idx 2.
            var cell = rVisitor.Flipped.Last();
            var idx = rVisitor.Flipped.Count - 1;
            // A piece counter applies when its Location equals the location of this cell; counters
            // with no location never match.
            var hasPieceCounter = rVisitor.PieceCounters != null && rVisitor.PieceCounters.Any(s => s.Location != null && s.Location.Equals(cell.Location));
            return BattlePresentation.ShootAndFlip(pVisitor, mVisitor, rVisitor, cell, idx, hasPieceCounter, rVisitor.ShootEnd);
        }
    }

    /// <summary>5C: the piece's own protection.</summary>
    public class TurnStatePresentation_5C : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            var skill = rVisitor.Invoked_5C_PieceProtection;
            // A null skill means no protection fired, so nothing is shown.
            return skill == null ? Routine2.Empty() : BattlePresentation.PieceProtection(pVisitor, mVisitor, skill);
        }
    }

    /// <summary>5D: the protections and counters against the attack.</summary>
    public class TurnStatePresentation_5D : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            (rVisitor.Invoked_5D_PieceCounters ?? new List<ISkill>()).ForEach(skill =>
                BattlePresentation.PieceCounter(pVisitor, mVisitor, rVisitor, skill, ProtectionType.ATK));
            (rVisitor.Invoked_5D_PieceCounterTraps ?? new List<ISkill>()).ForEach(skill =>
                BattlePresentation.PieceCounter(pVisitor, mVisitor, rVisitor, skill, ProtectionType.ATK));
            (rVisitor.Invoked_5D_CounterTraps ?? new List<ISkill>()).ForEach(skill =>
                BattlePresentation.CounterTrap(pVisitor, mVisitor, skill, ProtectionType.ATK));
            // Counters and counter traps are passed to BattlePresentation when the state begins;
            // only the protections make up the returned routine, and they run in parallel. A null
            // list counts as empty.
            return Routine2.Parallel(
                (rVisitor.Invoked_5D_Protections ?? new List<ISkill>()).Select(skill => BattlePresentation.Protection(pVisitor, mVisitor, skill)));
        }
    }

    /// <summary>5F: the skill damage.</summary>
    public class TurnStatePresentation_5F : AbstractTurnStatePresentation
    {
        public override IEnumerator Presentation(TurnState state, RoutingVisitor rVisitor, ModelVisitor mVisitor, IPresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // With no skill damage recorded, nothing is shown.
            if (rVisitor.Invoked_5F == null || rVisitor.Invoked_5F.Count == 0)
            {
                return Routine2.Empty();
            }
            return BattlePresentation.CreateSkillDisplay(mVisitor, pVisitor, rVisitor,
                SkillDisplayPresentation.CreateSkillDisplays(rVisitor.Invoked_5F, mVisitor));
        }
    }
}
