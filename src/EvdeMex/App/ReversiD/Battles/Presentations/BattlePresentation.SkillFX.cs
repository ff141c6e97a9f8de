/*
 * Builds the coroutines that present skill activation in a battle: skill particles, cut-ins,
 * effect text, buff multipliers, HP expansion, combo chains, camera revert and avoid effects. Each
 * public method composes an IEnumerator from Routine2.Serial, Parallel, Lazy and Func, so nothing
 * on screen changes until the caller runs it. Lazy and Func bodies read state such as damage
 * values, display alpha and visitor flags when their step is reached, not when the routine is
 * built. The presentation visitor carries state between calls: ComboCount and HasComboVoice, set
 * by combo steps, decide later voice playback. AvoidTask and AvoidTask_Trap are queues that the
 * Avoid methods fill at run time; RevertCamZoom runs AvoidTask_Trap.
 */
using System.Linq;
using pumpkin.display;
using UnityEngine;
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Location = EvdeMex.App.ReversiD.Common.Interfaces.Location;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static partial class BattlePresentation
    {
        /// <summary>
        /// Returns null, meaning no clipping, only on the player's turn with rich effects on.
        /// Otherwise it returns a full-width rect from the enemy guide's y to the screen bottom.
        /// For example, guide y 200 on a 1080-high screen gives Rect(0, 200, width, 880).
        /// DispExpandedHP passes this to the HP display.
        /// </summary>
        private static Rect? GetDisplayableRange(IPresentationVisitor visitor)
        {
            return visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ? (Rect?)null
                 : new Rect(0f, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);
        }

        /// <summary>
        /// Starts the particle, the cut-in and the effect text together as one parallel group.
        /// </summary>
        public static IEnumerator SkillFX(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill, string charId, string voiceId)
        {
            return Routine2.Parallel(
                SkillFXTask_Appear(mVisitor.Battle.WaveID, skill.SkillDef, visitor.Location, visitor.IsPlayersTurn),
                SkillCutin(skill.SkillDef, charId, voiceId, mVisitor, visitor),
                SkillEffextText(visitor, skill.SkillDef)
            );
        }

        /// <summary>
        /// A particle appears only for a non-null skill definition on the player's turn; enemy
        /// skills get none here.
        /// </summary>
        private static IEnumerator SkillFXTask_Appear(int waveId, ISkillDef skill, ILocation location, bool isPlayersTurn)
        {
            return skill != null && isPlayersTurn 
                ? SkillPresentation.AppearParticle(waveId, skill, GameBoardView.Instance.GetCellByLocation(location))
                : Routine2.Empty();
        }

        /// <summary>
        /// On the player's turn, the cut-in is the full CreateCutIn with rich effects and the mini
        /// cut-in without. On the enemy's turn, traps get no cut-in and other skills get the mini
        /// one. A voice runs alongside only when the card has a rich voice. The trailing
        /// AppearCutIn step runs only for the player with rich effects.
        /// </summary>
        private static IEnumerator SkillCutin(ISkillDef skill, string charId, string voiceId, ModelVisitor mVisitor, IPresentationVisitor visitor)
        {
            return Routine2.Serial(
                // cutin
                mVisitor.IsPlayersTurn 
                    ? Routine2.Parallel(
                        BattleAnimationScheduler.WithRichEffect 
                            ? SkillPresentation.CreateCutIn(skill)
                            : MiniSkillCutin(skill),
                        mVisitor.Card.HasRichVoice 
                            ? Routine2.Lazy(() => PlaySkillVoice(charId, voiceId, visitor))
                            : Routine2.Empty()
                    ) 
                    : skill.IsTrap 
                        ? Routine2.Empty()
                        : Routine2.Parallel(MiniSkillCutin(skill),
                            mVisitor.Card.HasRichVoice 
                                ? Routine2.Lazy(() => PlaySkillVoice(charId, voiceId, visitor))
                                : Routine2.Empty()),
                mVisitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect 
                    ? SkillPresentation.AppearCutIn(skill)
                    : Routine2.Empty()
            );
        }

        /// <summary>
        /// The outer Lazy defers the flag checks until playback, so a combo counted earlier in the
        /// same run (CountUpComboCount sets HasComboVoice) suppresses the skill voice.
        /// </summary>
        private static IEnumerator PlaySkillVoice(string charId, string voiceId, IPresentationVisitor visitor)
        {
            return Routine2.Lazy(() =>
                ApplicationSettings.IsGameModeFirstPlay && charId == "g809b" ? Routine2.Empty() // when first time tuturial, don't play character skill voice
                : visitor.HasLastShooting || visitor.HasComboVoice ? Routine2.Empty()
                : Routine2.Func(() => AudioUtils.PlayBattleVoice(voiceId, "skill"))
            );
        }
        
        private static IEnumerator MiniSkillCutin(ISkillDef skill)
        {
            // An empty serial routine is placed in the sequence and filled by DisplayMiniSkillName
            // when its step runs. The view is therefore created only at that moment, and the added
            // show and hide steps run right after.
            var lazy = Routine2.Serial();
            return Routine2.Serial(
                Routine2.Func(() => DisplayMiniSkillName(lazy, skill)),
                lazy
            );
        }
        /// <summary>
        /// Adds the show routine and then, via Routine2.Then with 0.5, the hide and destroy
        /// routines to the supplied serial routine, so the mini cut-in is removed after its
        /// display.
        /// </summary>
        private static void DisplayMiniSkillName(Routine2 lazy, ISkillDef skill)
        {
            var cell = GameBoardView.Instance.GetCellByLocation(skill.Location).gameObject;
            var view = SkillDisplayPresentation.CreateMiniSkillCutin(cell, skill.Id);
            lazy.Add(view.Show());
            lazy.Add(Routine2.Then(0.5f, view.Hide(), Routine2.Func(view.Destroy)));
        }

        /// <summary>
        /// No text is shown for traps on the enemy's turn, auras, BUFF, EXPAND_HP, or PENETRATE
        /// skills other than the clock bomb type. BUFF and EXPAND_HP text comes from BuffDisplay
        /// and DispExpandedHP instead.
        /// </summary>
        private static IEnumerator SkillEffextText(IPresentationVisitor visitor, ISkillDef skill)
        {
            return (skill.IsTrap && !visitor.IsPlayersTurn) // 罠は相手ターンでは文字を出さない
                || (skill.IsAura 
                    || skill.Type == SkillType.BUFF
                    || (skill.Type == SkillType.PENETRATE && SkillUtils.GetClockSkillType(skill) != ClockViewType.CLOCK_BOMB)
                    || skill.Type == SkillType.EXPAND_HP)
                ? Routine2.Empty()
                : visitor.ATKDisp.ShowSkillEffectText(skill.Id, skill.Type, skill.Type == SkillType.BUFF);
        }

        public static IEnumerator BuffDisplay(IPresentationVisitor visitor, ModelVisitor mVisitor, float bonus, ISkill skill)
        {
            // Lazy makes the backstage attack value be read when this step runs, after earlier
            // steps have updated the registry.
            return Routine2.Lazy(() =>
            {
                var isAttackAura = skill.Type == SkillType.PENETRATE || skill.Type == SkillType.BUFF;
                var curAtkInBackStage = (float)mVisitor.DmgRegistry.Value(DmgType.ATK_IN_BACKSTAGE);
                // The multiplier is shown only for PENETRATE or BUFF skills when rounding raises
                // the value. With 100 and bonus 1.2, 120 > 100 gives true. With bonus 1.0, or a
                // current value of 0, it gives false, so only the text appears.
                var skillEffectApply = isAttackAura && curAtkInBackStage < STMath.RoundToInt(curAtkInBackStage * bonus);
                var atkDisp = visitor.ATKDisp;
                // The text and the multiplier share a phase whose end is set at 0.5, and Calc(-1)
                // follows.
                return Routine2.Serial(
                    Routine2.Parallel(
                        visitor.ATKDisp.ShowSkillEffectText(skill.Id, skill.Type, skillEffectApply),
                        skillEffectApply ? atkDisp.AddMultiple(ExpressionType.BONUS, bonus) : Routine2.Empty()
                    ).EndTime(.5f),
                    atkDisp.Calc(-1)
                );
            });
        }

        public static IEnumerator ExpandHP(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
        {
            // Deferred so the HP value and display range are read when the step runs.
            return Routine2.Lazy(() => DispExpandedHP(visitor, mVisitor, skill));
        }

        private static IEnumerator DispExpandedHP(IPresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
        {
            var atkDisp = visitor.ATKDisp;
            var hpBar = mVisitor.IsPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
            // Requires skill.Method to be a ByTotalHP; the as-cast yields null for any other
            // method type.
            var hpBonus = (skill.Method as ByTotalHP).Value();
            // The current HP is looked up by UqId combined with IsPrimary, the same key under
            // which the model stored it.
            var currentHP = mVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
            // hpDiff works out to currentHP / hpBonus, the HP before the bonus. With currentHP
            // 1000 and bonus 2: effectiveValue 500, hpDiff 500. The bar then expands by round(500
            // × 2) − 500 = 500, and the display shows 500 multiplied by 2.
            var effectiveValue = currentHP - (currentHP / hpBonus);
            var hpDiff = STMath.RoundToInt(currentHP - effectiveValue);
            var currentRange = GetDisplayableRange(visitor);

            // Taken from the pool and returned in the last step, after Hide, so the pooled object
            // is not reused while still visible.
            var hpDisp = BattleObjectPool.ATKDispPool.New();
            hpDisp.Initialize(ATKDisplayType.EXPAND_HP, hpDiff /*replace atk by hp display*/, hpBar, currentRange);
            
            // First phase (end 0.5): swap the attack display for the HP display and show the text
            // and multiplier. Second phase (end 0.7): calculate, grow the bar and play the sound.
            // Then hide and return to the pool.
            return Routine2.Serial(
                Routine2.Parallel(
                    atkDisp.Hide(),
                    hpDisp.Show(),
                    hpDisp.ShowSkillEffectText(skill.Id, skill.Type, true),
                    hpDisp.AddMultiple(ExpressionType.BONUS, hpBonus)
                ).EndTime(.5f),
                Routine2.Parallel(
                    hpDisp.Calc(-1),
                    hpBar.ExpandTotalHP(STMath.RoundToInt(hpDiff * hpBonus) - hpDiff),
                    Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl028"))
                ).EndTime(.7f),
                hpDisp.Hide(),
                Routine2.Func(() => BattleObjectPool.ATKDispPool.Return(hpDisp))
            );
        }

        public static IEnumerator AvoidAuras(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            // Avoided skills belong to the side not taking its turn, so on the player's turn the
            // enemy UI's backstage is searched. Skill ids with no backstage piece return null and
            // are skipped.
            var battleUI = mVisitor.IsPlayersTurn ? EnemyUI.Instance : (IBattleUI)PlayerUI.Instance;
            return Routine2.Parallel(
                Routine2.Parallel(
                    mVisitor.InvokedAvoidSkills.Select(s => battleUI.GetBackStagePieceBySkillUqId(s.UqId))
                        .Where(p => p != null)
                        .Select(p => p.EternalPrevent())
                ),
                StatusIconPresentation.RemoveStatusIcons(mVisitor.InvokedAvoidSkills),
                RemoveProtectionEffects(visitor, mVisitor, !mVisitor.IsPlayersTurn)
            );
        }

        /// <summary>
        /// The combo character is hidden with HideComboChara after the 1.1 delay given to
        /// Routine2.Then, while the other tracks run.
        /// </summary>
        public static IEnumerator Combo(IPresentationVisitor visitor, ISkill combo, ModelVisitor mVisitor)
        {
            var boardView = GameBoardView.Instance;
            var location = combo.Location;
            var cell = boardView.GetCellByLocation(location);

            return Routine2.Parallel(
                ShowComboChara(visitor, location, boardView, mVisitor.Card.HasRichVoice),
                ShowComboSkill(visitor, combo, mVisitor),     // combo utsukushii animation
                StatusIconPresentation.AddStatusIcon(combo, mVisitor.PlayersRegion),
                
                // hide combo chara
                Routine2.Then(1.1f, HideComboChara(cell.Piece, cell.Chara))
            );
        }

        private static IEnumerator ShowComboChara(IPresentationVisitor visitor, ILocation location, GameBoardView boardView, bool hasRichVoice)
        {
            // The acting chara and the combo cell's chara and piece are captured now; the
            // animation itself is built only when the step runs.
            var chara = visitor.Chara;
            var cell = boardView.GetCellByLocation(location);
            var chara_combo = cell.Chara;
            var piece_combo = cell.Piece;
            return Routine2.Lazy(() => ShowComboCharaInternal(
                visitor, location, boardView, chara, chara_combo, piece_combo, hasRichVoice
            ));
        }
        
        private static IEnumerator ShowComboCharaInternal(IPresentationVisitor visitor, ILocation location, GameBoardView boardView, GameChara chara, GameChara chara_combo, GamePiece piece_combo, bool hasRichVoice)
        {
            // Makes the acting chara partly transparent and attaches the combo chara in
            // camera-zoom mode before measuring positions.
            chara.Transparent = 0.25f;
            boardView.AttachChara(location, chara_combo, SubstanceMode.CAMERAZOOM);
            // The light line spans the two charas from their midpoint, raised to a fixed height,
            // and faces from the acting chara toward the combo chara. For example, positions
            // (0,0,0) and (4,0,2) give distance √20 ≈ 4.47 and mid (2, 2.6, 1).
            var distance = Vector3.Distance(chara_combo.transform.position, chara.transform.position);
            var mid = chara_combo.transform.position - chara.transform.position;
            mid *= .5f;
            mid += chara.transform.position;
            mid.y = 2.6f;
            var rotation = Quaternion.LookRotation(chara_combo.transform.position - chara.transform.position);
            return Routine2.Parallel(
                // draw light anim
                chara.Line(chara_combo.transform, mid, rotation, distance, visitor.IsPlayersTurn),
                Routine2.Func(() => CountUpComboCount(visitor)),
                Routine2.Func(() =>
                {
                    // play combo voice
                    if (piece_combo.HasRichVoice) AudioUtils.PlayBattleVoice(piece_combo.VoiceId, "combo");
                }),
                visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect
                    ? CameraWork.Instance.Combo(chara.transform.position, chara_combo.transform.position)
                    : Routine2.Empty(),
                // show combo chara
                Routine2.Lazy(chara_combo.Show)
            );
        }

        /// <summary>
        /// Setting HasComboVoice makes later PlaySkillVoice calls skip the skill voice. The count
        /// is incremented before picking the sound effect, so the first combo uses count 1.
        /// </summary>
        private static void CountUpComboCount(IPresentationVisitor visitor)
        {
            visitor.HasComboVoice = true;
            var count = ++visitor.ComboCount;
            AudioManager.PlayAudioEvent(SE.GetComboSE(count));
        }

        /// <summary>
        /// The voice comes from the card on the combo skill's cell and is null for an empty cell.
        /// </summary>
        private static IEnumerator ShowComboSkill(IPresentationVisitor visitor, ISkill skill, ModelVisitor mVisitor)
        {
            var skillDef = skill.SkillDef;
            var card = mVisitor.Board.GetCellByLocation(skillDef.Location).Card;
            var charId = card == null ? null : card.CharacterVoice;
            
            // The skill id goes in SkillCutin's charId slot, which PlaySkillVoice compares with
            // the tutorial id, and the card's CharacterVoice goes in the voiceId slot.
            return Routine2.Parallel(
                SkillFXTask_Appear(mVisitor.Battle.WaveID, skillDef, skillDef.Location, visitor.IsPlayersTurn),
                SkillCutin(skillDef, skillDef.Id, charId, mVisitor, visitor),
                SkillEffextText(visitor, skillDef)
            );
        }

        /// <summary>
        /// Returns the piece's thumbnail from camera-zoom mode and hides the combo chara without
        /// the disable flag.
        /// </summary>
        private static IEnumerator HideComboChara(GamePiece piece, GameChara chara_combo)
        {
            return Routine2.Parallel(
                piece.BackCharaThumb(SubstanceMode.CAMERAZOOM),
                Routine2.Lazy(() => chara_combo.Hide(false))
            );
        }


        public static IEnumerator RevertCamZoom(IPresentationVisitor visitor, ISkill invokedAt4C)
        {
            // Empty parallel routine; the Func below adds a fade-in only if the attack display is
            // still translucent when that step runs.
            var lazy = Routine2.Parallel();
            var is4CAttack = invokedAt4C != null;
            return Routine2.Serial(
                Routine2.Parallel(
                    // ぬるぬるしたいのでlerpしながらレバートする
                    CameraWork.Instance.IsZoom ? CamRevertTask() : Routine2.Empty(),

                    RevertCharaSubstantial(visitor.Piece, visitor.Chara,
                        is4CAttack ? SubstanceMode.READY4C : SubstanceMode.NORMAL, false),

                    Routine2.Func(() =>
                    {
                        var atkDisp = visitor.ATKDisp;
                        // Fades alpha from its current value to 1 over 0.4 with easeInOutExpo,
                        // making the display visible first. If alpha is already 1, nothing is
                        // added.
                        if (atkDisp.alpha < 1f)
                        {
                            lazy.Add(Tween.Create(atkDisp.alpha, 1f, 0.4f, 0, Easing.easeInOutExpo)
                                .OnStart(() =>
                                {
                                    atkDisp.visible = true;
                                })
                                .OnUpdate((v) =>
                                {
                                    atkDisp.alpha = v;
                                })
                                .ToRoutine());
                        }
                    }),
                    lazy,
                    visitor.AvoidTask_Trap
                ),
                Routine2.Parallel(EmphasizedPieces(visitor).Select(p => p.HideFrare()))
            );
        }

        private static IEnumerator CamRevertTask()
        {
            return Routine2.Serial(
                CameraWork.Instance.Revert(),

                Routine2.Func(() =>
                {
                    // After the camera revert finishes, every object tagged as a board particle is
                    // moved to layer 15.
                    var boardParticles = GameObject.FindGameObjectsWithTag(Tags.BOARD_PARTICLE.ToString());
                    foreach (var particle in boardParticles)
                    {
                        UnityUtils.SetLayer(particle, 15);
                    }
                })
            );
        }

        /// <summary>
        /// Returns the piece's thumbnail to the given mode while hiding the chara; READY4C is used
        /// when a 4C skill was invoked.
        /// </summary>
        private static IEnumerator RevertCharaSubstantial(GamePiece piece, GameChara chara, SubstanceMode mode,
            bool disableAfterCharaHidding = false)
        {
            return Routine2.Parallel(
                piece.BackCharaThumb(mode),
                Routine2.Lazy(() => chara.Hide(disableAfterCharaHidding))
            );
        }

        public static IEnumerator AvoidComboSkill(ModelVisitor mVisitor, IPresentationVisitor pVisitor, ISkill avoid)
        {
            // The skill icon is destroyed right away, while building the routine. The avoid effect
            // is queued on AvoidTask only when the returned step runs. With no filled cell at the
            // skill's location, it returns an empty routine.
            var targetCell = GetCellWithAvoidedSkill(mVisitor, avoid);
            if (targetCell != null) targetCell.Piece.DestroySkillIcon();
            return targetCell == null ? Routine2.Empty()
                : Routine2.Func(() => 
                    pVisitor.AvoidTask.Add(AvoidEffect(targetCell.Piece.Body, targetCell.Piece.EternalPrevent(),
                        mVisitor.TurnRegion))
                );
        }

        public static IEnumerator AvoidSkill(ModelVisitor mVisitor, IPresentationVisitor pVisitor, ISkill avoid)
        {
            var targetCell = GetCellWithAvoidedSkill(mVisitor, avoid);
            return targetCell == null ? Routine2.Empty()
                : Routine2.Func(() =>
                {
                    // Queues on AvoidTask an avoid effect that clears the cell's board particle
                    // and clock view, run in parallel with removing the skill's status icon.
                    pVisitor.AvoidTask.Add(Routine2.Parallel(
                        AvoidEffect(targetCell.Piece.Body, Routine2.Func(() =>
                        {
                            ParticleManager.Instance.DestroyBoardParticle(new Location(targetCell.Col, targetCell.Row));
                            targetCell.DestroyClockView();
                        }), mVisitor.TurnRegion),
                        StatusIconPresentation.RemoveStatusIcon(avoid)
                    ));
                });
        }

        public static IEnumerator AvoidTrap(ModelVisitor mVisitor, IPresentationVisitor pVisitor, ISkill avoid)
        {
            var targetCell = GetCellWithAvoidedSkill(mVisitor, avoid);
            return targetCell == null ? Routine2.Empty()
                : Routine2.Func(() =>
                {
                    // Trap avoids go on AvoidTask_Trap, which RevertCamZoom runs, rather than on
                    // AvoidTask.
                    pVisitor.AvoidTask_Trap.Add(Routine2.Parallel(
                        AvoidEffect(targetCell.Piece.Body, 
                            Routine2.Func(() =>
                                {
                                    ParticleManager.Instance.DestroyBoardParticle(new Location(targetCell.Col, targetCell.Row));
                                    // The trap status is cleared and the thumbnail resynced only
                                    // when the trap's location is not among this turn's flipped
                                    // cells.
                                    if (!mVisitor.FLines.Flips.Any(cell => cell.Location.Equals(avoid.Location))) // dont avoid pentrate by clock
                                    {
                                        targetCell.Piece.SetTrapStatus(false, comboIconVisiblity: true);
                                        targetCell.Piece.SyncAtlasToThumb();
                                    }
                                }),
                            mVisitor.TurnRegion),
                        StatusIconPresentation.RemoveStatusIcon(avoid)
                    ));
                });
        }

        private static GameBoardCellView GetCellWithAvoidedSkill(ModelVisitor mVisitor, ISkill avoid)
        {
            // Searches only filled model cells by location equality and returns null for an empty
            // location, which the Avoid methods turn into an empty routine. Otherwise it maps to
            // the view cell at the same location.
            var filledCell = mVisitor.Board.FilledCells.FirstOrDefault(cell => cell.Location.Equals(avoid.Location));
            if (filledCell == null)
            {
                return null;
            }
            return GameBoardView.Instance.GetCellByLocation(filledCell.Location);
        }
    }
}
