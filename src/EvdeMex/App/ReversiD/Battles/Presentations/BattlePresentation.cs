/*
 * Builds the coroutines that animate each side's backstage for a turn: buff and debuff effects,
 * aura introduction, clock-bomb buffs, poison avoidance, skill trap displays and the backstage
 * piece lock. Every public method returns an IEnumerator built from Routine2 combinators; the
 * sequencing methods take the same RoutingVisitor and ModelVisitor and read turn state from them.
 * The turn's side is worked out from IsPlayersTurn, or by comparing the turn region with the
 * player's region, and that choice selects PlayerBS or EnemyBS. AllBackStageEffects is the main
 * entry point: it merges the visitor's invoked skill lists and chains curse, buff, debuff, charge,
 * lock and confuse steps through Routine2.Serial.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static partial class BattlePresentation
    {
        public static IEnumerator UpdateBackStage(
            RoutingVisitor visitor,
            ModelVisitor mVisitor,
            Region turnRegion,
            Region playersRegion,
            List<IBattleCard> entry
        ) {
            // The backstage is chosen by whose turn it is, so the same method animates either
            // side.
            BackstagePresentation backstage
                = turnRegion == playersRegion
                ? BackstagePresentation.PlayerBS
                : BackstagePresentation.EnemyBS;

            // Every argument is built here, so the Any checks and the HasToBeExec calls run when
            // UpdateBackStage is called, not when its step is reached. Buff clearing is skipped if
            // a BUFF aura of the player's region has been entered or state "2D" must run. Debuff
            // clearing is skipped if an invokable DEBUFF aura from the other region exists or
            // state "2F" must run. The charge effect is added only on the player's turn.
            return Routine2.Serial(
                backstage.UpdateBackstage(mVisitor.Battle, turnRegion, entry, true, mVisitor.SummonsRegistory),
                (mVisitor.EntriedAura.Any(s => s.Region == playersRegion && s.Type == SkillType.BUFF) ||
                 visitor.StateMachine.GetState("2D").HasToBeExec(visitor, mVisitor))
                    ? Routine2.Empty()
                    : backstage.BackStageBuffClear(mVisitor.BuffRegistry),
                (mVisitor.EntriedAura.Any(s => s.Region != playersRegion && s.Type == SkillType.DEBUFF &&
                                               s.CanInvoke(mVisitor, visitor)) ||
                 visitor.StateMachine.GetState("2F").HasToBeExec(visitor, mVisitor))
                    ? Routine2.Empty()
                    : backstage.BackStageDebuffClear(mVisitor.BuffRegistry),
                turnRegion == playersRegion
                    ? ChargePresentation.AddChargeEffect(entry)
                    : Routine2.Empty()
            );
        }

        public static IEnumerator AuraEffect(IEnumerable<ISkill> auras, PlayerType pType, Region playerRegion)
        {
            // The backstage comes from the player type, not from the region argument, which is
            // used only for the status icons.
            var backstage = BackstagePresentation.GetBackStage(pType);

            // Only auras not yet in IntroducedAuras are animated. Each one gets its aura effect at
            // 0f and its status icon 0.2s later, with EndTime(0.6f) on that pair; three new auras
            // give three such segments chained in Serial.
            return Routine2.Serial(
                auras.Except(backstage.IntroducedAuras)
                    .Select(aura => Routine2.Parallel(
                        backstage.AddAuraEffect(aura, 0f),
                        Routine2.Then(0.2f, StatusIconPresentation.AddStatusIcon(aura, playerRegion, false))
                    ).EndTime(0.6f))
                    .Cast<IEnumerator>()
            );
        }

        private static IEnumerator BackStageBuffEffect(
            List<ISkill> buffSkills,
            Region playersRegion,
            PlayerType pType,
            IBackStage backstage,
            BuffRegistry buff)
        {
            // With no skills there is nothing to flash or animate, so an empty routine is
            // returned.
            if (buffSkills.Count == 0)
                return Routine2.Empty();

            return Routine2.Parallel(
                Routine2.Func(() =>
                {
                    // The icon flashes are started as a separate coroutine, so the returned
                    // routine does not wait for them to finish. Only the backstage buff started
                    // 0.2s later is part of its timing.
                    UnityUtils.StartCoroutine(Routine2.Parallel(buffSkills
                        .Select(s => StatusIconPresentation.FlashStatusIcon(s, pType == PlayerType.PLAYER))));
                }),
                Routine2.Then(
                    0.2f,
                    BackStageBuff(pType, playersRegion, buff)
                ));
        }

        private static IEnumerator BackStageBuff(PlayerType pType, Region playersRegion, BuffRegistry buff)
        {
            // PlayerType picks which backstage runs the buff; the region is passed through
            // unchanged.
            return pType == PlayerType.PLAYER
                ? BackstagePresentation.PlayerBS.BackStageBuff(playersRegion, buff)
                : BackstagePresentation.EnemyBS.BackStageBuff(playersRegion, buff);
        }

        public static IEnumerator ClockBombBuffEffect(ISkill skill, ModelVisitor mVisitor)
        {
            // Clock-bomb buff visuals are produced only while a clock-bomb traverse is flagged on
            // the model.
            if (!mVisitor.IsClockBombTraverse)
            {
                return Routine2.Empty();
            }

            // The display is cast to SkillDisplay; if it is some other type, the cast gives null
            // and nothing is played.
            var display = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;

            if (display == null) {
                return Routine2.Empty();
            }

            // The display is added to the list before the "smn" check, so skills whose UqId
            // contains "smn" are still listed but get no board animation.
            display.AddToDisplayList(true);

            if (skill.UqId.Contains("smn"))
            {
                return Routine2.Empty();
            }

            // Both the cell and the FX id come from the skill's board location and the trap combo
            // state, and are used only by the parallel block below.
            GameBoardCellView cellView = GameBoardView.Instance.GetCellByLocation(skill.Location);
            string fxId = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager, mVisitor.PlayersRegion);

            // Four parts run in parallel: the clock view on the cell, a brief display (show, 0.1s
            // wait, hide, destroy), the penetrate FX for PENETRATE skills only, and the status
            // icon. The clock view is destroyed only after all of them end.
            return Routine2.Serial(
                Routine2.Parallel(
                    cellView.FireClockView(),
                    Routine2.Serial(
                        display.Show(),
                        Routine2.Wait(0.1f),
                        display.Hide(),
                        Routine2.Func(() =>
                        {
                            display.Destroy();
                        })
                    ),
                    // クロックバムバフが貫通の場合は鎌鼬エフェクトを出す
                    skill.Type == SkillType.PENETRATE ?
                        ParticleManager.Instance.ShowOnBoardFX(
                            fxId,
                            cellView,
                            Vector3.zero,
                            Vector3.one,
                            Quaternion.identity,
                            skill.UqId
                        )
                        : Routine2.Empty(),
                    StatusIconPresentation.AddStatusIcon(skill, mVisitor.PlayersRegion, true)
                ),
                Routine2.Func(() =>
                {
                    cellView.DestroyClockView();
                })

            );
        }

        public static IEnumerator BackStageDebuffEffect(List<ISkill> debuffs, PlayerType pType, BuffRegistry buff)
        {
            // This mirrors BackStageBuffEffect but takes no region: the icon flash is detached and
            // the debuff starts after 0.2s.
            if (debuffs.Count == 0)
                return Routine2.Empty();

            return Routine2.Parallel(
                Routine2.Func(() =>
                {
                    UnityUtils.StartCoroutine(Routine2.Parallel(debuffs
                        .Select(s => StatusIconPresentation.FlashStatusIcon(s, pType == PlayerType.PLAYER))));
                }),
                Routine2.Then(0.2f, BackStageDeBuff(pType, buff))
            );
        }

        private static IEnumerator BackStageDeBuff(PlayerType pType, BuffRegistry buff)
        {
            return pType == PlayerType.PLAYER
                ? BackstagePresentation.PlayerBS.BackStageDeBuff(buff)
                : BackstagePresentation.EnemyBS.BackStageDeBuff(buff);
        }

        private static IEnumerator BackStageLock(ModelVisitor mVisitor, IPresentationVisitor pVisitor)
        {
            // Without a forced-entry UqID there is nothing to lock.
            if (string.IsNullOrEmpty(pVisitor.ForceEntrieUqID))
                return Routine2.Empty();

            var backStage = mVisitor.IsPlayersTurn ? BackstagePresentation.PlayerBS : BackstagePresentation.EnemyBS;
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    // Every backstage piece except the forced one is locked, and the sound plays
                    // in the same step.
                    backStage.BattleUI.LockPiecesExcept(pVisitor.ForceEntrieUqID, true);
                    AudioManager.PlayAudioEvent("sfx_btl026");
                }),
                mVisitor.IsPlayersTurn
                    ? Routine2.Empty()
                    : Routine2.Wait(2.0f)
            );
        }

        public static IEnumerator AvoidPoisonAura(ISkill skill, ModelVisitor mVisitor)
        {
            // This starts as an empty list and is replaced when the first step runs, so the piece
            // list is read at play time rather than at call time.
            IList<IBackStagePiece> bsPieces = new List<IBackStagePiece>();

            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    bsPieces = mVisitor.IsPlayersTurn ? PlayerUI.Instance.BackStagePieces : EnemyUI.Instance.BackStagePieces;
                }),
                Routine2.Lazy(() =>
                    Routine2.Parallel(
                        mVisitor.TurnCount > 2 ? Routine2.Parallel(
                            Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl025")),
                            SkillInvokeEffect(skill, mVisitor)
                        ) : Routine2.Empty(),
                        Routine2.Parallel(
                            bsPieces.Where(p => mVisitor.InvokedAvoidSkills.Any(s => p.SkillUqId_Primary == s.UqId))
                                .Select(p => p.Prevent())
                        )
                    ))
            );
        }

        public static IEnumerator SkillInvokeEffect(ISkill skill, ModelVisitor mVisitor)
        {
            var display = SkillDisplayPresentation.CreateTrapDisplay(skill, mVisitor);
            // The display and icon flash start together, then the display is held for 2.0s, hidden
            // and destroyed.
            return Routine2.Serial(
                Routine2.Parallel(
                    display.Show(),
                    StatusIconPresentation.FlashStatusIcon(skill, mVisitor.IsPlayersTurn)
                ),
                Routine2.Wait(2.0f),
                display.Hide(),
                Routine2.Func(() =>
                {
                    display.Destroy();
                })
            );
        }

        public static IEnumerator AllBackStageEffects(
            RoutingVisitor visitor,
            ModelVisitor mVisitor,
            IPresentationVisitor pVisitor)
        {
            // A null list counts as empty. When Invoked_2C is set and the others are null, the
            // visitor's own list is passed on; any Concat makes a new list.
            var invokedSelfBuffs = (visitor.Invoked_2C ?? new List<ISkill>());
            if (visitor.Invoked_2D != null)
            {
                invokedSelfBuffs = invokedSelfBuffs.Concat(visitor.Invoked_2D).ToList();
            }
            if (visitor.Invoked_2D_Clockbomb != null)
            {
                invokedSelfBuffs = invokedSelfBuffs.Concat(visitor.Invoked_2D_Clockbomb).ToList();
            }
            var invokedOpponentDebuffs = (visitor.Invoked_2E ?? new List<ISkill>());
            if (visitor.Invoked_2F != null)
            {
                invokedOpponentDebuffs = invokedOpponentDebuffs.Concat(visitor.Invoked_2F).ToList();
            }
            
            // The order matters: curse, then self buffs, opponent debuffs, charge flash, backstage
            // lock and confuse update, each starting after the previous one in the Serial chain.
            return Routine2.Serial(
                // Curse
                CursePresentation.CurseEffect(visitor, mVisitor),
                // SelfBuff
                GetBuffPresentation(invokedSelfBuffs, visitor, mVisitor),
                // OpponentDeBuff
                GetDebuffPresentation(invokedOpponentDebuffs, visitor, mVisitor),
                // Charge
                ChargePresentation.FlashAll(mVisitor.TurnCount, mVisitor.IsPlayersTurn),
                BackStageLock(mVisitor, pVisitor),
                ConfusePresentation.UpdateConfuseEffect(mVisitor)
            );
        }

        public static IEnumerator AllBackStageEffects_Path(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // This is a reduced chain with only curse and charge, no buff, debuff, lock or confuse
            // steps.
            return Routine2.Serial(
                // Curse
                CursePresentation.CurseEffect(visitor, mVisitor),
                // Charge
                ChargePresentation.FlashAll(mVisitor.TurnCount, mVisitor.IsPlayersTurn)
            );
        }

        //バフ
        private static IEnumerator GetBuffPresentation(List<ISkill> invokeSkills, RoutingVisitor visitor,
            ModelVisitor mVisitor)
        {
            // This return comes first, so on turn 1 with no invoked skills the opponent's auras
            // are not animated either.
            if (invokeSkills.Count == 0)
            {
                return Routine2.Empty();
            }

            //オーラについては演出もここで作成する。
            if (mVisitor.TurnCount == 1)
            {
                // Only BUFF auras of the side not taking the turn are added here; for example, on
                // the player's turn these are the opponent's entered buff auras, animated on the
                // OPPONENT backstage.
                IEnumerable<ISkill> auras = mVisitor.EntriedAura.Where(aura =>
                    aura.IsAura && aura.Type == SkillType.BUFF);
                var opponentAuras = auras.Where(aura =>
                    aura.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion)).ToList();

                return Routine2.Parallel(
                    BackStageBuffEffect(invokeSkills, mVisitor.PlayersRegion,
                        mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT,
                        mVisitor.IsPlayersTurn ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage,
                        mVisitor.BuffRegistry),
                    BackStageBuffEffect(opponentAuras, mVisitor.PlayersRegion,
                        mVisitor.IsPlayersTurn ? PlayerType.OPPONENT : PlayerType.PLAYER,
                        mVisitor.IsPlayersTurn ? mVisitor.Deck_opponent.BackStage : mVisitor.Deck_self.BackStage,
                        mVisitor.BuffRegistry));
            }

            // After turn 1, only the skills invoked this turn are animated, on the current turn's
            // side.
            return BackStageBuffEffect(invokeSkills, mVisitor.PlayersRegion,
                mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT,
                mVisitor.IsPlayersTurn ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage,
                mVisitor.BuffRegistry);
        }

        //デバフ
        private static IEnumerator GetDebuffPresentation(List<ISkill> invokedOpponentDebuffs, RoutingVisitor visitor,
            ModelVisitor mVisitor)
        {
            // Invoked debuffs are tagged with the current turn's PlayerType and its backstage.
            IEnumerator opponentDebuffTo = BackStageDebuffEffect(invokedOpponentDebuffs,
                mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT, mVisitor.BuffRegistry);
            // The extra debuff pass runs only on turn 1 during the player's turn, and always
            // targets the OPPONENT side with the auras from Debuffs_to_opponent.
            IEnumerator playerDebuffTo =
                mVisitor.TurnCount == 1 && mVisitor.IsPlayersTurn
                    ? BackStageDebuffEffect(Debuffs_to_opponent(visitor, mVisitor), PlayerType.OPPONENT,
                        mVisitor.BuffRegistry)
                    : Routine2.Empty();
            
            return Routine2.Parallel(
                // 相手へのデバフ
                opponentDebuffTo,
                // 自分へのデバフ
                playerDebuffTo);
        }

        private static List<ISkill> Debuffs_to_opponent(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // IsMatch is not anchored, so any Id containing "DBF_A" followed by a digit passes;
            // "DBF_A3" matches, while "DBF_B3" or "DBF_A" alone do not.
            IEnumerable<ISkill> auras = mVisitor.EntriedAura.Where(aura => System.Text.RegularExpressions.Regex.IsMatch(aura.Id,@"DBF_A\d"));//強化系を抜く
            // The result keeps only auras whose region equals the current turn region, copied into
            // a new list.
            return auras.Where(aura => aura.Region == mVisitor.TurnRegion).ToList();
        }
    }
}
