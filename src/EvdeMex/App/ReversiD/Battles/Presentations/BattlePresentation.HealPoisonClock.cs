/*
 * Builds the coroutines that present heal, poison, deadly-poison, poison-aura and clock
 * (countdown, haste and delay) skills on the battle board. Each public method composes Routine2
 * steps (Serial, Parallel, Lazy, Wait, Func) into an IEnumerator for the caller to run, and
 * reaches cells through GameBoardView.Instance and particles through ParticleManager.Instance.
 * Heal and poison displays follow the same chain: show, enhance, an optional undead inversion,
 * then GoToHPBar with the turn count. CountDown returns nothing and instead appends its routine to
 * TurnCompleteTask, which RevertUIAndLight runs after reverting lights and showing every clock
 * view.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations {
    public static partial class BattlePresentation {
        /// <summary>
        /// With isHeal true the heal display starts at once; otherwise it first waits for
        /// timeKeeper.Wait() and then another 0.1 seconds.
        /// </summary>
        public static IEnumerator CreateHealSkillDisplay(
            ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper, bool isHeal) {
            return isHeal ?
                HealDisplayTask(mVisitor, sv, timeKeeper) :
                Routine2.Serial(timeKeeper.Wait(), Routine2.Wait(0.1f), HealDisplayTask(mVisitor, sv, timeKeeper));
        }

        /// <summary>
        /// The outer Lazy builds the displays list and every step only when the routine starts, so
        /// sv is read at run time. The order is: show all, enhance all, board effects if any
        /// display has one, heal-to-poison on an undead turn, mark timeKeeper complete, then send
        /// each display to the HP bar. Every display must implement IHpBarEffector, or the cast
        /// throws.
        /// </summary>
        static IEnumerator HealDisplayTask(ModelVisitor mVisitor, IEnumerable<ISkillDisplay> sv, TimeKeeper timeKeeper) {
            return Routine2.Lazy(delegate {
                List<ISkillDisplay> displays = new List<ISkillDisplay>();
                // Routine2.Parallel enumerates its argument as it is built (ToArray), so the Select
                // fills displays before the steps after it read it; they stay inside this Lazy.
                return Routine2.Serial(
                    Routine2.Parallel(sv.Select(skillDisp => {
                        displays.Add(skillDisp);
                        return skillDisp.Show();                        // 表示
                    })),
                    Routine2.Parallel(displays.Select(disp => disp.EnhanceExpressions)),    // エンハンス演出
                    displays.Count(disp => disp.HasOnBoardEffect) > 0 ? BoardFx(displays) : Routine2.Empty(),
                    mVisitor.IsUndeadTurn ? Routine2.Lazy(delegate {
                        // The inner Lazy defers calling HealToPoison until this step is reached,
                        // after the show, enhance and board steps have run.
                        return Routine2.Parallel(displays.Select(skillDisp => skillDisp.HealToPoison())); // 回復対象ならアンデット化
                    }) : Routine2.Empty(),
                    Routine2.Func(timeKeeper.Complete),
                    Routine2.Parallel(displays.Select(skillDisp => ((IHpBarEffector) skillDisp).GoToHPBar(mVisitor.TurnCount)))); // HPバーへの着弾発動準備
            });
        }

        /// <summary>
        /// Runs the board particle, the status icon and, for clocks, the clock view in parallel.
        /// The particle is shown only when fxID is not null and either the skill is not a clock or
        /// its clock type is LIFETIME. For example, a clock skill of another clock type gets its
        /// icon and clock view but no particle.
        /// </summary>
        public static IEnumerator FXOnBoard(Region playersRegion, bool isPlayersTurn, ISkill skill, string fxID,
            Vector3 localPos, Vector3 localScale, Quaternion localRot, bool isClock) {
            GameBoardCellView cell = GameBoardView.Instance.GetCellByLocation(skill.Location);
            bool isLifetimeEffect = fxID != null && (!isClock ||
                                                     SkillUtils.GetClockSkillType(skill.SkillDef) ==
                                                     ClockViewType.LIFETIME);
            return Routine2.Parallel(isLifetimeEffect ?
                ParticleManager.Instance.ShowOnBoardFX(fxID, cell, localPos, localScale, localRot, skill.UqId) : Routine2.Empty(), // エフェクト
                StatusIconPresentation.AddStatusIcon(skill, playersRegion),
                isClock ? Routine2.Func(() => AddClockView(skill)) : Routine2.Empty()
                );
        }

        /// <summary>
        /// A duration of -1 means the definition's Duration is used. Nothing is added when the
        /// skill is null, has no location, has a definition that is not an AbstractClockSkillDef,
        /// or is a PARAM_CHANGE that resolves to NONE.
        /// </summary>
        public static void AddClockView(ISkill watcherSkill, int duration = -1) {
            if (watcherSkill == null || !watcherSkill.HasLocation) {
                return;
            }
            AbstractClockSkillDef def = watcherSkill.SkillDef as AbstractClockSkillDef;
            if (def == null) {
                return;
            }
            int lt = duration == -1 ? def.Duration : duration;
            ILocation location = watcherSkill.Location;
            GameBoardCellView cell = GameBoardView.Instance.GetCellByLocation(location);
            SkillType type;
            // PARAM_CHANGE skills are shown under the concrete type that SkillUtils derives from
            // them, not under PARAM_CHANGE itself.
            if (watcherSkill.Type == SkillType.PARAM_CHANGE) {
                type = SkillUtils.GetSkillParamChangeType(watcherSkill);
                if (type == SkillType.NONE) {
                    return;
                }
            } else {
                type = watcherSkill.Type;
            }
            ClockViewType cvt = SkillUtils.GetClockSkillType(watcherSkill.SkillDef);
            ProtectionType pt = SkillUtils.GetProtectionType(watcherSkill.SkillDef);
            PenetrateType prt = SkillUtils.GetPenetrateType(watcherSkill.SkillDef);
            cell.AddClockView(cvt, lt, type, pt, prt);
        }

        /// <summary>
        /// Not wrapped in Lazy, so sv is enumerated when Routine2.Parallel is built. Each display
        /// runs its own serial chain, and the chains run side by side; against an undead opponent
        /// the poison is turned into a heal before reaching the HP bar.
        /// </summary>
        public static IEnumerator CreatePoisonSkillDisplay(ModelVisitor mVisitor,
            IEnumerable<ISkillDisplay> sv) {
            List<ISkillDisplay> displays = new List<ISkillDisplay>();
            return Routine2.Parallel(sv.Select(skillDisp => {
                displays.Add(skillDisp);
                return Routine2.Serial(skillDisp.Show(),                        // 表示
                    skillDisp.EnhanceExpressions,                 // エンハンス演出
                    mVisitor.IsUndeadOpponent ? skillDisp.PoisonToHeal() : Routine2.Empty(), // 対象はアンデットなので回復
                    ((IHpBarEffector) skillDisp).GoToHPBar(mVisitor.TurnCount)); // HPバーへの着弾発動準備
            }));
        }

        /// <summary>
        /// Dead skills are skipped. Each remaining one is wrapped in Lazy, so its cell lookup and
        /// particle check happen only when the parallel group starts. The group carries
        /// EndTime(1.5f).
        /// </summary>
        public static IEnumerator UpdateDeadlyPoison(List<ISkill> poison, int growingCount) {
            return Routine2.Parallel(poison.Where(deadlyPoison => !deadlyPoison.IsDead).Select(deadlyPoison =>
                Routine2.Lazy(() => CreateDeadlyPoisonLvUpEffect(
                    GameBoardView.Instance.GetCellByLocation(deadlyPoison.Location), deadlyPoison.UqId))).Cast<IEnumerator>())
                .EndTime(1.5f);
        }
        
        /// <summary>
        /// If no board particle exists yet for uqid, the initial deadly effect is created in its
        /// place; otherwise the existing particle's DeadlyPoison component is levelled up.
        /// </summary>
        public static IEnumerator CreateDeadlyPoisonLvUpEffect(GameBoardCellView cell, string uqid) {
            GameObject bp = ParticleManager.Instance.GetBoardParticle(uqid);
            if (bp == null) {
                return CreateDeadlyInitialEffect(cell, uqid);
            }
            DeadlyPoison fx = bp.GetComponent<DeadlyPoison>();
            return fx.LvUp();
        }
        
        public static IEnumerator CreateDeadlyInitialEffect(GameBoardCellView cell, string uqid) {
            return ParticleManager.Instance.ShowOnBoardFX("B_PS_DEADLY", cell, Vector3.zero, Vector3.one, Quaternion.identity, uqid);
        }

        /// <summary>
        /// The player and enemy UI are looked up once and shared by every aura's routine, and all
        /// auras play in parallel.
        /// </summary>
        public static IEnumerator PoisonAura(IPresentationVisitor visitor, IEnumerable<ISkill> auras, ModelVisitor mVisitor) {
            PlayerUI playerUI = PlayerUI.Instance as PlayerUI;
            EnemyUI enemyUI = EnemyUI.Instance as EnemyUI;
            return Routine2.Parallel(auras.Select((skill, index) =>
                DispPoisonEffects(visitor, auras, mVisitor, playerUI, enemyUI, skill)));
        }

        /// <summary>
        /// The backstage piece is taken from the player UI on the player's turn and from the enemy
        /// UI otherwise; if there is none, the aura shows nothing.
        /// </summary>
        static IEnumerator DispPoisonEffects(IPresentationVisitor visitor, IEnumerable<ISkill> auras, ModelVisitor mVisitor,
            PlayerUI playerUI, EnemyUI enemyUI, ISkill skill) {
            pumpkin.display.DisplayObjectContainer backPiece = mVisitor.IsPlayersTurn ?
                playerUI.GetBackStagePieceBySkillUqId(skill.UqId) as pumpkin.display.DisplayObjectContainer :
                enemyUI.GetBackStagePieceBySkillUqId(skill.UqId) as pumpkin.display.DisplayObjectContainer;
            if (backPiece == null) {
                return Routine2.Empty();
            }
            // SkillDisplayを作成してOverLayへ配置
            SkillDisplay sd = SkillDisplayPresentation.CreateSkillDisplay(
                SkillDisplayType.BACKSTAGE, skill, mVisitor) as SkillDisplay;
            Vector2 localPos = new Vector2(backPiece.x, backPiece.y);
            // The display starts one piece height above the piece on the player's turn and below
            // it otherwise. For example, a piece at (100, 50) with height 20 gives (100, 30) on
            // the player's turn.
            localPos.y += mVisitor.IsPlayersTurn ? -backPiece.height : backPiece.height;
            // overlayのローカル座標 = overlayの（駒のstartPos + SkillDisplayの移動量のOverlayのローカル座標）
            var displayPos = sd.parent.globalToLocal(backPiece.parent.localToGlobal(localPos));
            sd.Location = displayPos;
            UniSWFUtils.AddToDisplayList(sd, true, Layer.OVERLAY);
            return Routine2.Serial(sd.Show(),                           // 表示
                sd.EnhanceExpressions,                    // エンハンス演出
                mVisitor.IsUndeadOpponent ? sd.PoisonToHeal() : Routine2.Empty(), // 対象はアンデットなので回復
                sd.GoToHPBar(mVisitor.TurnCount)); // HPバーへの着弾発動準備
        }
        
        /// <summary>
        /// Only skills with a location and a Clock effect whose Duration is at most 9 are kept; for
        /// example, 3 passes and 12 is skipped. Each kept clock has its cell count updated, and at
        /// 0 its board particle and status icon are also removed. The routine is queued on
        /// TurnCompleteTask, not run here.
        /// </summary>
        public static void CountDown(RoutingVisitor visitor, IPresentationVisitor pVisitor) {
            pVisitor.TurnCompleteTask.Add(Routine2.Parallel(visitor.Invoked_10B.Where(skill => {
                if (!skill.HasLocation) {
                    return false;
                }
                if (!(skill.Effect is Clock)) {
                    return false;
                }
                int count = (skill.Effect as Clock).Duration;
                return count <= 9;
            }).Select(skill => {
                int count = (skill.Effect as Clock).Duration; // 次ターンで変化するカウント
                GameBoardCellView cellView = GameBoardView.Instance.GetCellByLocation(skill.Location);
                return Routine2.Parallel(Routine2.Func(() => { cellView.ChangeCountClockView(count); }),
                    count == 0 ? Routine2.Serial(Routine2.Func(() => { ParticleManager.Instance.DestroyBoardParticle(skill.Location); }),     // カウント切れのエフェクトを破棄する
                        StatusIconPresentation.RemoveStatusIcon(skill)) : Routine2.Empty());
            }).Cast<IEnumerator>())
            .EndTime(1.5f));
        }

        /// <summary>
        /// Changes are grouped by priority, and the groups play one after another. Within a group,
        /// each location plays in parallel under EndTime(1.9f). The type is taken from the
        /// location's first change. A 1-second wait follows only if there were any changes.
        /// </summary>
        public static IEnumerator ChangeCount(RoutingVisitor rVisitor,
            List<ChangedClock> modifiedClockBoms, IPresentationVisitor pVisitor) {
            return Routine2.Lazy(delegate {
                return Routine2.Serial(
                    AbstractClockView.ShowAll(),
                    Routine2.Wait(0.1f),
                    Routine2.Serial(
                        modifiedClockBoms
                            .GroupBy(changed => changed.Priotity)
                            .Select(groupByPriority =>
                                Routine2.Parallel(groupByPriority.GroupBy(changed => changed.Location)
                                        .Select(groupByLocation => {
                                            SkillType type = groupByLocation.ElementAt(0).Type;
                                            // Haste keeps the lowest After and any other type
                                            // keeps the highest. For example, two haste changes at
                                            // one cell with After 4 and 2 show 2.
                                            int latest_count = type == SkillType.HASTE
                                                ? groupByLocation.Min(result => result.After)
                                                : groupByLocation.Max(result => result.After);
                                            return GameBoardView.Instance.GetCellByLocation(groupByLocation.Key)
                                                .HasteOrDelay(latest_count, type == SkillType.HASTE);
                                        }).Cast<IEnumerator>())
                                    .EndTime(1.9f)).Cast<IEnumerator>()),
                    (modifiedClockBoms.Count > 0 ? Routine2.Wait(1f) : Routine2.Empty()));
            });
        }
        
        /// <summary>
        /// Lazy defers reading TurnCompleteTask until the routine starts, so tasks queued before
        /// then, such as CountDown's, are included. They run after the lights are reverted and the
        /// clocks are shown, and before the long-effect wait.
        /// </summary>
        public static IEnumerator RevertUIAndLight(IPresentationVisitor pVisitor) {
            return Routine2.Lazy(delegate {
                return Routine2.Serial(
                    LightsManager.Revert(),
                    AbstractClockView.ShowAll(),
                    pVisitor.TurnCompleteTask,
                    WaitLongLifeEffect());
            });
        }
        
        /// <summary>
        /// LastCreatedTime is read once. The routine yields each frame until Time.time reaches 1.8
        /// seconds past it, and it ends at once if that time has already passed.
        /// </summary>
        static IEnumerator WaitLongLifeEffect() {
            float lastTime = OverlayParticlesCamera.LastCreatedTime;
            float waitTo = lastTime + 1.8f;
            while (Time.time < waitTo) {
                yield return null;
            }
        }
    }
}
