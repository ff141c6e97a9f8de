/*
 * Builds the coroutine sequences that present what happens to flipped board pieces during a battle
 * move: the shot at each piece, its flip and cleanup, the avoid effect, and the protection or
 * counter reactions of piece skills. Protection and counter methods mostly register routines on
 * the presentation visitor with SetHock_5A, keyed by cell location, and ShootAndFlip runs whatever
 * is registered for its cell right after the shot. Counter damage displays are queued on the
 * visitor as physical or skill counter tasks, and NormalATKTask chains the physical ones after the
 * attack value display and the move to the HP bar. All shared state lives in the visitor objects
 * passed to every call.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.geom;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static partial class BattlePresentation
    {
        #region Avoid
        /// <summary>
        /// Starts the avoid effect at once and runs it in parallel with Routine2.Then(0.6f,
        /// specificAction), so the caller's action overlaps the effect.
        /// </summary>
        private static IEnumerator AvoidEffect(GameObject piece, IEnumerator specificAction, Region turnRegion)
        {
            return Routine2.Parallel(
                Routine2.Func(() =>
                {
                    AvoidEffectInternal(piece, turnRegion);
                }),
                Routine2.Then(0.6f, specificAction)
            );
        }

        private static void AvoidEffectInternal(GameObject piece, Region turnRegion)
        {
            var avoidFx = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.AvoidFX);
            avoidFx.transform.parent = piece.transform;
            // The effect is offset along local y by the turn's side: -0.3 when the BLACK region is
            // moving, +0.3 otherwise.
            avoidFx.transform.localPosition = new Vector3(0, turnRegion == Region.BLACK ? -0.3f : 0.3f, 0);
            avoidFx.transform.localScale = Vector3.one;
            avoidFx.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
            // Unity's delayed Destroy removes the effect 2.5 seconds later, so nothing else has to
            // clean it up.
            Object.Destroy(avoidFx, 2.5f);
            AudioManager.PlayAudioEvent("sfx_btl038");
        }
        #endregion

        #region On Pieces

        /// <summary>
        /// Shoots at one flipped piece, then runs the protection or counter hook registered for its
        /// cell. It flips the piece only when there is no piece counter. After the last shot it
        /// also starts the avoid task and shows the skill icons.
        /// </summary>
        public static IEnumerator ShootAndFlip(IPresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell, int idx, bool hasPieceCounter, bool isLastShoot)
        {
            var board = GameBoardView.Instance;
            var fcell = board[cell.Col, cell.Row];
            var piece = fcell.Piece;
            // The ratio picks the hit sound. For example, 300 damage against 1000 total HP gives
            // 0.3, which is not above 0.3, so the medium sound plays. 0.31 gives the large one,
            // and 0.15 or less the small one. A zero denominator gives infinity (large sound) or
            // NaN (small sound).
            float dmgPerTotalHp = mVisitor.TotalDMG_ToOpponent_WithProtection / (float)mVisitor.DmgRegistry.Value(DmgType.ENEMY_INCLEASED_TOTAL_HP);
            // Lazy defers building the sequence until it runs, and the hook lookup is lazy again,
            // so hooks registered after this call are still found. Shots after the first (idx > 0)
            // also show the flip bonus multiplier on the attack display.
            return Routine2.Lazy(() => Routine2.Serial(
                Routine2.Parallel(
                    Routine2.Then(.2f, Routine2.Func(() => AudioManager.PlayAudioEvent(dmgPerTotalHp > 0.3f ? "sfx_btl006_l" : (dmgPerTotalHp > 0.15f ? "sfx_btl006_m" : "sfx_btl006_s")))),
                    Routine2.Serial(
                        visitor.Chara.Shoot(idx, piece.transform.position, !hasPieceCounter, piece.IsSecret),
                        idx == 0 ? Routine2.Empty() : Routine2.Lazy(() => ((Routine2)visitor.ATKDisp.GetExpression(ExpressionType.BONUS).Multiple(Battle.FLIP_BONUS, true)).EndTime(.03f)),
                        Routine2.Lazy(() => visitor.Hock_5A.ContainsKey(cell.Location) ? Routine2.Parallel((IEnumerator[])visitor.Hock_5A[cell.Location].ToArray()) : Routine2.Empty())
                    )
                ),
                Routine2.Func(() => { if (!hasPieceCounter) KillFlippedChara(visitor, mVisitor, rVisitor, cell); }),
                isLastShoot ? Routine2.Serial(
                    Routine2.Func(() => UnityUtils.StartCoroutine(Routine2.Then(.2f, visitor.AvoidTask))),
                    SkillIconLv.ShowAll().EndTime(0.01f)
                ) : Routine2.Empty()
            ));
        }

        /// <summary>
        /// Flips the piece to the moving head's region and strips everything tied to the character
        /// on that cell: particles, interactions, its asset pool entry, board particles and voice.
        /// </summary>
        public static void KillFlippedChara(IPresentationVisitor visitor, ModelVisitor mVisitor, RoutingVisitor rVisitor, ICell cell)
        {
            var board = GameBoardView.Instance;
            var fcell = board[cell.Col, cell.Row];
            var piece = fcell.Piece;
            var flist = visitor.Flist;
            var head = flist.Head;
            // The cell must lie on one of the flip list's lines; otherwise line is null and the
            // next step fails.
            var line = flist.Lines.FirstOrDefault(l => l.Contains(cell));
            // The direction comes from the line's step, with Dy negated onto the z axis, and is
            // clamped to length 1. For example, Dx=1, Dy=1 gives (1,0,-1), which becomes about
            // (0.707,0,-0.707).
            var dir = Vector3.ClampMagnitude(new Vector3(line.Dx, 0, -line.Dy), 1);
            piece.Flip(head.Region, dir);
            fcell.RemoveCharaAndSkillParticles();
            PieceInteractionProxy.Instance.DestoryBoardPieceInteraction(piece.gameObject, mVisitor.SummonsRegistory);
            BattleWarmup.RemoveCharaAssetPool(mVisitor.Battle.WaveID, piece.CardUqId);
            ParticleManager.Instance.DestroyBoardParticle(cell.Location);
            AudioManager.PlayAudioEvent("sfx_btl004");
            if (piece.HasRichVoice)
            {
                AudioUtils.PlayBattleVoice(piece.VoiceId, "damage");
                piece.RemoveVoice();
            }
        }

        #endregion

        #region PieceProtection

        /// <summary>
        /// Registers the protection animation for the skill's cell and queues or applies the
        /// protection values. It returns an empty routine because the work runs later through the
        /// cell hook.
        /// </summary>
        public static IEnumerator PieceProtection(IPresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
        {
            // The UI of the side being attacked: the enemy UI on the player's turn, the player UI
            // otherwise.
            IBattleUI ui = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;
            // ByTotalDamaged is checked first, so a skill with it counts as BOTH even if it also
            // has the other calculation methods.
            var protectionType =
                    skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH
                    : skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL
                    : skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK
                    : ProtectionType.NONE;
            Routine2 protectionAnimation = Routine2.Empty();
            if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
            {
                // Skill protection is queued as a task, while physical protection below is applied
                // immediately.
                visitor.AddSkillProtectionTask(Routine2.Func(() => SkillDisplayPresentation.AddSkillProtection(modelVisitor.GetProtectionOrCounterValue(skill))));
            }
            // A penetrating attack skips physical protection, but skill protection is still
            // queued.
            if (!modelVisitor.IsPenetrating)
            {
                if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
                {
                    SkillDisplayPresentation.AddPhysicalProtection(modelVisitor.GetProtectionOrCounterValue(skill));
                    visitor.HasPhysicalProtection = true;
                }
            }

            // When the created display is not a SkillDisplay, protectionAnimation stays empty.
            var display = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, modelVisitor) as SkillDisplay;
            if (display != null)
            {
                UniSWFUtils.AddToDisplayList(display, true, Layer.OVERLAY);
                protectionAnimation = Routine2.Serial(
                    display.Show(),
                    display.Hide(),
                    Routine2.Func(display.Destroy)
                );
            }
            // ShootAndFlip runs this stored routine after shooting the cell at this location.
            visitor.SetHock_5A(skill.Location, 
                Routine2.Parallel(
                    ui.AddProtectionEffect(protectionType, false),
                    BreakParticle(skill),
                    protectionAnimation
                ).EndTime(0.01f)
            );
            return Routine2.Empty();
        }

        #endregion

        #region PieceCounter

        /// <summary>
        /// Registers the counter animation for the skill's cell and queues its counter damage
        /// display.
        /// </summary>
        public static void PieceCounter(IPresentationVisitor visitor, ModelVisitor modelVisitor, RoutingVisitor rVisitor, ISkill skill, ProtectionType protectionType)
        {
            IBattleUI ui = modelVisitor.IsPlayersTurn ? (IBattleUI)EnemyUI.Instance : PlayerUI.Instance;

            // A counter fails when the requested presentation is neither BOTH nor this type. For
            // example, a request of ATK with protectionType SKILL counts as failed.
            var isFailedSkillCounter = visitor.ReqCounterPresentation != ProtectionType.BOTH &&
                                        visitor.ReqCounterPresentation != protectionType;
            AddCounterDMGEffect(visitor, modelVisitor, skill, protectionType, isFailedSkillCounter);

            var trapInvoked = skill.IsTrap;
            // An ATK counter already invoked for this skill only shows the protection effect
            // again; it does not repeat the trap, break effect or flip.
            var repeatInvoked = visitor.InvokedATKPieceCounter.Contains(skill.UqId);
            // Trap counters mark the trap as processing, run it, clear the mark and then flip the
            // piece. Other counters flip it while the break particle plays.
            Routine2 counterAnimation =
                Routine2.Parallel(
                    ui.AddProtectionEffect(protectionType, true),
                    repeatInvoked ? Routine2.Empty() :
                    trapInvoked ? Routine2.Serial(Routine2.Func(() => visitor.AddProcessingPieceCounterTrapPresentation(skill)),
                                                  InvokeTrap(visitor, skill, modelVisitor, false),
                                                  Routine2.Func(() => visitor.removeProcessingPieceCounterTrapPresentation(skill)),
                                                  Routine2.Func(() => KillFlippedChara(visitor, modelVisitor, rVisitor, modelVisitor.Board.GetCellByLocation(skill.Location)))) :
                                                  Routine2.Parallel(
                                                      BreakParticle(skill),
                                                      Routine2.Func(() => KillFlippedChara(visitor, modelVisitor, rVisitor, modelVisitor.Board.GetCellByLocation(skill.Location)))
                    )
                );
            visitor.SetHock_5A(skill.Location, counterAnimation);
            // Only ATK counters are recorded, so only they are treated as repeats later.
            if(protectionType == ProtectionType.ATK) visitor.InvokedATKPieceCounter.Add(skill.UqId);
        }

        /// <summary>
        /// Queues the counter damage display on the visitor's physical or skill counter task,
        /// depending on the counter type.
        /// </summary>
        private static void AddCounterDMGEffect(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, ProtectionType protectionType, bool isFailedSkillCounter)
        {
            // BOTH and NONE both map to COUNTER_BOTH, which no switch case below handles, so
            // nothing is queued for them.
            var dispType = protectionType == ProtectionType.ATK ? SkillDisplayType.COUNTER_ATK :
                           protectionType == ProtectionType.SKILL ? SkillDisplayType.COUNTER_SKILLDMG : SkillDisplayType.COUNTER_BOTH;
            if (!mVisitor.HasActiveCounter(skill)) return;
            // A task of the same kind already queued marks this display as multiple, which
            // scatters its position in CounterDamageTask.
            var isMultiple = (dispType == SkillDisplayType.COUNTER_ATK && visitor.PhysicalCounterDamageTask != null) ||
                             (dispType == SkillDisplayType.COUNTER_SKILLDMG && visitor.SkillCounterDamageTask != null);

            // A failed skill counter still queues an entry, but it is an empty routine.
            var damageEffect = (dispType == SkillDisplayType.COUNTER_SKILLDMG) && isFailedSkillCounter ?
                          Routine2.Empty() : Routine2.Lazy(() => CounterDamageTask(visitor, mVisitor, skill, dispType, isMultiple));

            switch (dispType)
            {
                case SkillDisplayType.COUNTER_ATK:
                    // Physical counter damage is dropped for penetrating attacks.
                    if (!mVisitor.IsPenetrating) visitor.AddPhysicalCounterDamageTask(damageEffect);
                    break;
                case SkillDisplayType.COUNTER_SKILLDMG:
                    visitor.AddSkillCounterDamageTask(damageEffect);
                    break;
            }
        }

        /// <summary>
        /// Places a counter display at the top centre of the attacked side's HP bar, shows it and
        /// sends it to the bar.
        /// </summary>
        private static IEnumerator CounterDamageTask(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, SkillDisplayType dispType, bool isMultiple)
        {
            var display = SkillDisplayPresentation.CreateSkillDisplay(
                dispType, 
                skill, 
                mVisitor) as SkillDisplay;
            var hpbar = mVisitor.IsPlayersTurn ? (HpBar)EnemyUI.Instance.Hpbar : PlayerUI.Instance.Hpbar;
            // Converts the HP bar's top centre from its parent's space to global space, then into
            // the display parent's space.
            var display_Location = display.parent.globalToLocal(
                hpbar.parent.localToGlobal(new Vector2(hpbar.x + hpbar.width / 2, hpbar.y))
            );
            // Multiple displays are shifted randomly by -30 to 30 on x and 0 to 30 on y so that
            // they do not stack exactly.
            display.Location = isMultiple 
                ? display_Location + new Vector2(Random.Range(-30f, 30f), Random.Range(0f, 30f)) 
                : display_Location;
            Overlay2DCamera.AddToDisplayList(display, true, Layer.OVERLAY);
            return Routine2.Serial(
                display.Show(),
                display.GoToHPBar(mVisitor.TurnCount, 0f, 0)
            );
        }

        /// <summary>
        /// Only non-trap skills with a piece-flipped trigger get the break effect and sound; all
        /// other skills get an empty routine.
        /// </summary>
        private static IEnumerator BreakParticle(ISkill skill)
        {
            if (SkillUtils.IsPieceFlippedTrigger(skill.SkillDef) && !skill.IsTrap)
                return Routine2.Parallel(
                    ParticleManager.Instance.ShowOnBoardFX("BreakFx", GameBoardView.Instance.GetCellByLocation(skill.Location), Vector3.zero, new Vector3(1, 1, 1), Quaternion.identity, skill.UqId, true),
                    Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl019"))
                );
            return Routine2.Empty();
        }

        private static IEnumerator NormalATKTask(IPresentationVisitor visitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
        {
            // A clock bomb only plays the physical protection and counter trap tasks, without an
            // attack value display.
            if (visitor is ClockBombPresentationVisitor)
                return Routine2.Lazy(() =>
                    Routine2.Serial(
                        visitor.PhysicalProtectionTrapTask ?? Routine2.Empty(),
                        visitor.PhysicalCounterTrapTask ?? Routine2.Empty()
                    )
                );
            // The order is: wait for piece counter traps, show the attack without protection, run
            // the protection and counter traps, send the attack to the HP bar, then show the
            // counter damage.
            return Routine2.Lazy(() =>
                Routine2.Serial(
                    visitor.WaitPieceCounterTrapTask(),
                    visitor.ATKDisp.Calc((int)mVisitor.DmgRegistry.Value(DmgType.ATK_WITHOUT_PROTECTION)),
                    visitor.PhysicalProtectionTrapTask ?? Routine2.Empty(),
                    visitor.PhysicalCounterTrapTask ?? Routine2.Empty(),
                    LetAtkGoToHPBar(visitor, rVisitor, mVisitor),
                    visitor.PhysicalCounterDamageTask ?? Routine2.Empty()
                )
            );
        }

        #endregion
    }
}
