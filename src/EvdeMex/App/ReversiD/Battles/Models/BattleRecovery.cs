/*
 * Rebuilds an interrupted battle from a saved snapshot, both its game state and its board visuals.
 * For quests, IsRequiredRecoveryQuest reads the stored RecoveryState, and RecoveryQuest loads and
 * version-checks the snapshot, rebinds its Battle in the DI container, then starts recovery
 * straight away or after a confirmation dialog. For PvP, RecoveryPvP pushes the snapshot's
 * environment, reward, PvP and atlas data into their shared holders. Any failure goes through
 * Exit, which resets the battle and may mark the snapshot as not needing recovery before returning
 * to the main scene. RecoveryView then returns one chained routine that rebuilds atlases,
 * backstage and on-board characters, and afterwards particles, cells, clocks, HP bars, status
 * icons and curses, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using pumpkin.display;
using SimpleJSON;
using Zenject;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    public static class BattleRecovery
    {
        /// <summary>
        /// Reads only the raw JSON field rather than fully deserializing. It is true only when a
        /// quest snapshot exists, the game mode is quest or unknown, and the stored state is one of
        /// the three recovering values; any other stored state, such as the NO_NEED_RECOVERY that
        /// Exit writes, gives false.
        /// </summary>
        public static bool IsRequiredRecoveryQuest {
            get {
                if (! BattleSnapShoot.IsExistsQuestSnapshoot) {
                    return false;
                }

                if (!(ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeUnknown)) {
                    // バトルモードがクエストであること
                    return false;
                }

                var snapshoot_json = JSON.Parse( BattleSnapShoot.Load_Snapshoot( GameMode.QUEST ) );
                int r = snapshoot_json["RecoveryState"].AsInt;
                return r == (int)(RecoveryState.NORMAL_RECOVERING)
                    || r == (int)(RecoveryState.RETRY_RECOVERING)
                    || r == (int)(RecoveryState.NEXT_BATTLE_RECOVERING);
            }
        }

        /// <summary>
        /// Any failure path ends in Exit with a fresh empty quest snapshot. When exitToMain is
        /// true, that empty snapshot is what gets recorded as NO_NEED_RECOVERY.
        /// </summary>
        public static void RecoveryQuest( BattleMain main, bool exitToMain ) {
            BattleSnapShoot snapshoot = RecoveryQuestHistory();

            // Null here means the stored JSON could not be loaded or deserialized, so the stored
            // version is unknown and the fallback string is shown in its place.
            if (snapshoot == null) {
                string msg = string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST_FAILED), "不明", "2.9.4");
                // Exit is called with reqDialog false because this dialog has already told the
                // user about the failure.
                MainBattleBridge.CreateCommonDialog( msg, ( a, b ) => {
                    Exit( main, false, exitToMain, new BattleSnapShoot( GameMode.QUEST ) );
                } );
                return;
            }

            // A snapshot with no AppVersion is compared as the fallback string and so always fails
            // the check below.
            var appVersion = (snapshoot.AppVersion ?? "不明");
            if ("2.9.4" != appVersion) {
                string msg = string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST_FAILED), appVersion, "2.9.4");
                MainBattleBridge.CreateCommonDialog(msg, (a, b) => {
                    Exit(main, false, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                });
                return;
            }

            var battle = snapshoot.GameMaster.Battle;
            var battleNo = UserManager.Instance.User.BattleNo;
            // The user's current battle number is applied only when the restored Battle has not
            // been given one yet; an existing BattleNO is kept.
            if (battleNo != null && battle != null)
            {
                if (battle.BattleNO == null)
                {
                    battle.Start(battleNo, true);
                }

            }

            // Done before either branch below, so anything that resolves Battle from the container
            // during recovery gets the restored instance.
            main.DiContainer.Rebind<Battle>().FromInstance(battle).AsCached();

            // 通常リカバリーでギブアップだった場合のみ問答無用でギブアップの復元をスタートする(ユーザ自身が選んだギブアップとして復元)
            if (snapshoot != null &&
                snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP &&
                snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING)
            {
                snapshoot.Mode = SnapShootMode.RECOVERY;
                main.StartRecovery(snapshoot.GameMaster, snapshoot);
                return;
            }


            // First callback is confirm, second is cancel. NORMAL_RECOVERING resumes mid-battle
            // from the saved GameMaster; RETRY and NEXT_BATTLE recovering states clear deck skills
            // and restart from the snapshot alone.
            ConfirmRecoveryBattle.CreateDialog( () => {
                if (snapshoot == null) {
                    Exit( main, true, exitToMain, new BattleSnapShoot( GameMode.QUEST ) );
                } else {
                    snapshoot.Mode = SnapShootMode.RECOVERY;
                    if (snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING) {
                        main.StartRecovery( snapshoot.GameMaster , snapshoot );
                    } else {
                        // Skills are reset before the snapshot-only overload runs, so it does not
                        // start with skill state from the interrupted attempt.
                        snapshoot.Decks.ResetSkills();
                        main.StartRecovery( snapshoot );
                    }
                }
            }, () => Exit( main, false, exitToMain, new BattleSnapShoot( GameMode.QUEST ) ) );
        }

        /// <summary>
        /// Always returns a snapshot, never null. When deserialization yields null it returns a
        /// fresh empty PvP snapshot without calling Exit; only a thrown exception leads to Exit,
        /// with no BattleMain and a dialog.
        /// </summary>
        public static BattleSnapShoot RecoveryPvP(bool exitToMain)
        {
            BattleSnapShoot snapshoot = new BattleSnapShoot( GameMode.PVP );
            try {
                var json = BattleSnapShoot.Load_Snapshoot( GameMode.PVP );
                var ss = BattleSnapShoot.DeserializeSnapshoot( json );
                // This early return skips all the restore steps below and leaves the empty
                // snapshot's Mode unchanged.
                if( ss == null ) { return snapshoot; }

                //通常は PvP の MainBattlceUI.Start にて RecoveryV*** にモードを渡しているが、
                //その前に Startup での確定処理にてモードビット以外の値が読まれる場合があるため、
                //このタイミングで PvP 復帰モードを定義しておく
                ss.Mode = SnapShootMode.RECOVERY;

                 // After this assignment, an exception in the restore steps below makes Exit
                 // record NO_NEED_RECOVERY into the loaded snapshot; an exception before it
                 // records into the empty one.
                 snapshoot = ss;
                // 復帰時に遺跡のステージの変更を行う
                BattleEnvironment.Recovery( snapshoot.BattleEnv );
                // These holders are overwritten in order: environment, rewards, PvP data, then the
                // atlas table. A throw midway leaves the earlier ones already replaced.
                RewardRegistry.Recovry( snapshoot.RewardRegistry);
                PvP.Replace( snapshoot.PvP );
                MainBattleBridge.DisposeArcievementTask();
                // 駒絵の描画設定の復元
                PieceAtlasTable.Recovery(snapshoot.PieceAtlasTable);

            } catch (Exception ) {
                // 失敗で OK
                Exit( null, true, exitToMain, snapshoot );
                return snapshoot;
            }
            return snapshoot;
        }

        // クエストで行われる二回目の詳細リカバリに必要なスナップショットの取得。
        private static BattleSnapShoot RecoveryQuestHistory() {
            // Mirrors the PvP load, but returns null on both a null result and an exception, so
            // the caller handles either case the same way.
            try {
                var json = BattleSnapShoot.Load_Snapshoot( GameMode.QUEST );
                var ss = BattleSnapShoot.DeserializeSnapshoot( json );
                if( ss == null ) { return null; }
                // Reached only on a successful load, as on the PvP path.
                MainBattleBridge.DisposeArcievementTask();
                return ss;
            } catch (Exception) {
                // 失敗で OK
                return null;
            }

        }

        // リカバリの失敗時、メインメニューに遷移する
        private static void Exit( BattleMain main, bool reqDialog, bool exitToMain, BattleSnapShoot snapshoot ) {
            // The battle is reset even when the caller stays in the current scene.
            if( main != null ) { main.Reset(); }
            // メインメニューに遷移しない場合はここで処理を終わる
            if( !exitToMain ) { return; }

            // Needs a non-null snapshot whenever exitToMain is true. Recording NO_NEED_RECOVERY
            // makes IsRequiredRecoveryQuest return false for a stored quest snapshot afterwards.
            snapshoot.RecordSnapshoot(RecoveryState.NO_NEED_RECOVERY);
            MainBattleBridge.SetBattleToMain( Content.BATTLE_TOP );
            // With reqDialog the scene switch waits for the failure dialog to close; otherwise it
            // happens at once.
            if (reqDialog) {
                MainBattleBridge.CreateCommonDialog( "バトルの復元に失敗しました", ( o2, i2 ) => {
                    ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                    });
            }else {
                ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            }
        }

        /// <summary>
        /// Retry and next-battle recoveries load only both sides' atlases and backstage assets,
        /// skipping the general warm-up and the whole board restore below. Any other state gets the
        /// full chain.
        /// </summary>
        public static IEnumerator RecoveryView(BattleSnapShoot snapshoot, List<ICell> allCells, List<string> activeTraps, List<IBattleCard> entry_player, List<IBattleCard> entry_opponent, Region region_player, Region region_opponent, IDeck playersDeck, IDeck enemysDeck) {
            int waveId = snapshoot.GameMaster.Battle.WaveID;
            PieceAtlasTable atlasTable = snapshoot.PieceAtlasTable;
            if (snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING || snapshoot.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING) {
                return Routine2.Serial(
                    BattleWarmup.AtlasTask(atlasTable.InitializeAtlasMap(PlayerType.PLAYER, playersDeck.AllCards, false, ApplicationSettings.IsGameModePvP)),
                    BattleWarmup.AtlasTask(atlasTable.InitializeAtlasMap(PlayerType.OPPONENT, enemysDeck.AllCards, false, ApplicationSettings.IsGameModePvP)),
                    RevoveryView_BackstageWarmUp(waveId, entry_player, entry_opponent, region_player, region_opponent,snapshoot.GameMaster.SummonsRegistory)
                );
            }

            // The player atlas is built before the opponent's, and both before the character
            // pools. On-board characters are restored in parallel before the overlay steps, which
            // rely on characters already being attached to cells, for example the Chara check in
            // RecoveryBoardParticle.
            return Routine2.Serial(
                BattleWarmup.WarmUp(isRecovery: true),
                BattleWarmup.AtlasTask(atlasTable.InitializeAtlasMap(PlayerType.PLAYER, playersDeck.AllCards, false, ApplicationSettings.IsGameModePvP)),
                BattleWarmup.AtlasTask(atlasTable.InitializeAtlasMap(PlayerType.OPPONENT, enemysDeck.AllCards, false, ApplicationSettings.IsGameModePvP)),
                RevoveryView_BackstageWarmUp(waveId, entry_player, entry_opponent, region_player, region_opponent,snapshoot.GameMaster.SummonsRegistory),
		        Routine2.Parallel(
			        GameBoardView.Instance.AllCells.Where(cell => cell.HasPiece).Select(cell => Routine2.Lazy(() => {
				        // Each view cell with a piece is matched to the snapshot cell at the same
				        // Col and Row. A missing piece, model cell or card gives an empty routine,
				        // so one bad cell does not stop the others.
				        GamePiece piece = cell.Piece;
				        if (piece == null) {
					        return Routine2.Empty();
				        }
				        ICell a = allCells.FirstOrDefault(c => c.Col == cell.Col && c.Row == cell.Row);
				        if (a == null) {
					        return Routine2.Empty();
				        }
				        IBattleCard card = a.Card;
				        // The card counts as the player's when the piece's Region equals
				        // region_player.
				        return (card == null) ? (Routine2.Empty()) : RecoveryCharaOnBoard(waveId,piece, card, a, activeTraps, piece.Region == region_player, IsPreventedCharaComboSkill(snapshoot, card.UqId),snapshoot.GameMaster.SummonsRegistory);
			        })).Cast<IEnumerator>()
		        ),
				Routine2.Lazy(() =>
				{
					// These routines are built inside a callback rather than when RecoveryView is
					// called. Methods such as RecoveryClockView and RecoveryCell change the view
					// as soon as they run, so building them here keeps them after the character
					// steps.
					return Routine2.Serial(
						RecoveryBoardParticle(snapshoot),
						Routine2.Func(() => RecoveryCell(snapshoot)),
						RecoveryClockView(snapshoot),
						RecoveryHpBar(snapshoot),
						RecoveryStatusIcons(snapshoot),
						RecoveryCurse(snapshoot)
					);
				})
            );
        }

        /// <summary>
        /// True when the card with this UqId owns any non-primary skill that is marked prevented;
        /// primary skills never count.
        /// </summary>
        private static bool IsPreventedCharaComboSkill(BattleSnapShoot snapshoot,string cardUqId) {
            return snapshoot.GameMaster.TStateMachine.AllSkills.Any(skill => !skill.IsPrimary && skill.IsPrevented &&  skill.UqId == cardUqId);
        }

        private static IEnumerator RevoveryView_BackstageWarmUp(int waveId, List<IBattleCard> entry_player, List<IBattleCard> entry_opponent, Region region_player, Region region_opponent,SummonsRegistory summonsRegistory) {
            // Four routines run in parallel: the player's and the opponent's backstage pools, and
            // the charge effects for each side's entry list.
            return Routine2.Lazy(() =>
            {
                return Routine2.Parallel(
                    RecoveryBackStage(waveId,entry_player, region_player, true,summonsRegistory),
                    RecoveryBackStage(waveId, entry_opponent, region_opponent, false,summonsRegistory),
                    ChargePresentation.AddChargeEffect(entry_player),
                    ChargePresentation.AddChargeEffect(entry_opponent)
                );
            });
        }
        private static IEnumerator RecoveryBackStage(int waveId, IEnumerable<IBattleCard> entry, Region region, bool isPlayersCard,SummonsRegistory summonsRegistory) {
            // One pool-creation routine per entry card, all run in parallel; an empty entry list
            // gives an empty parallel set.
            return Routine2.Parallel(
                entry.Select(card => BattleWarmup.CreateCharaAssetPool(waveId, card, region, isPlayersCard, summonsRegistory)));
        }

        private static IEnumerator RecoveryCharaOnBoard(int waveId, GamePiece piece, IBattleCard card, ICell cell, IEnumerable<string> activeTraps, bool isPlayersCard, bool isPreventedCharaComboSkill,SummonsRegistory summonsRegistory) {
            // Runs as two serial steps, because the Func below fetches the pool by waveId and card
            // UqId and so needs the pool creation step to finish first.
            return Routine2.Serial(
                BattleWarmup.CreateCharaAssetPool(waveId, card, piece.Region, isPlayersCard, summonsRegistory, true, true, piece, isPreventedCharaComboSkill),
                Routine2.Func(() =>
                {
                    var cap = BattleWarmup.RetrieveCharaAssetPool(waveId, card.UqId);
                    GameChara chara = cap.Chara;

                    GameBoardView.Instance.AttachChara(cell.Location, chara, SubstanceMode.CAMERAZOOM);
                    // The scale is reset and the atlas resynced after the character is attached to
                    // the cell.
                    piece.transform.localScale = GamePieceBehaviour.PIECE_SCALE;
                    piece.SyncAtlasToThumb();
                    // A card whose primary skill is an active trap is shown in its set state and
                    // gets no character detail.
                    bool isSet = activeTraps.Contains(card.Skill_Primary.UqId);
                    piece.SetTrapStatus(isSet, isPlayersCard);
                    if (!isSet) {
                        BattlePresentation.CreateCharaDetail(piece, card, card.UqId,summonsRegistory);
                    }
                    piece.RecoverySkillIcon();
                })
            );
        }

        private static IEnumerator RecoveryBoardParticle(BattleSnapShoot snapshoot)
        {
            if(snapshoot == null)
            {
                return Routine2.Empty();
            }
            // Only primary skills that are kept, have a location, are alive and not prevented, and
            // are a trap or a lifetime watcher get an on-board effect.
            return Routine2.Parallel(
                snapshoot.GameMaster.TStateMachine.AllSkills
                    .Where(skill => skill.IsKeep && skill.HasLocation && skill.IsPrimary
                    && !skill.IsDead && !skill.IsPrevented
                    && (skill.IsTrap || SkillUtils.IsLifeTimeWatcherSkill(skill))).Select(skill =>
                    {
                        var location = skill.Location;
                        var cellByLocation = GameBoardView.Instance.GetCellByLocation(location);
                        // A skill gets no effect when its cell has no character or no effect id
                        // resolves for it.
                        if (cellByLocation.Chara == null)
                        {
                            return Routine2.Empty();
                        }
                        var fxId = ParticleManager.GetFxIdBySkill(skill, snapshoot.GameMaster.TrapComboStatusManager, snapshoot.GameMaster.PlayersRegion);
                        if (fxId == null)
                        {
                            return Routine2.Empty();
                        }
                        return ParticleManager.Instance.ShowOnBoardFX(fxId, cellByLocation, Vector3.zero, Vector3.one, Quaternion.identity, skill.UqId);
                    }).Cast<IEnumerator>()
                );
        }

        /// <summary>
        /// Runs synchronously, wrapped in Routine2.Func by RecoveryView. A missing snapshot,
        /// GameMaster or board leaves the view untouched.
        /// </summary>
        private static void RecoveryCell(BattleSnapShoot snapshoot) {
            if(snapshoot == null)
            {
                return;
            }
            GameMaster gm = snapshoot.GameMaster;
            if (gm == null) {
                return;
            }
            IBoard board = gm.Board;
            if (board == null) {
                return;
            }

            GameBoardView boardView = GameBoardView.Instance;

            board.AllCells.ToList().ForEach(delegate (ICell cell) {
                var boardViewCell = boardView.GetCellByLocation(cell.Location);
                if (boardViewCell == null) {
                    return;
                }
                // A buff cell gets only its tribe bonus copied. Damage, heal, SAvoid and question
                // cells get their special type. SpecialCellOwner is copied for every cell that has
                // a view cell.
                if (cell.IsBuffCell) {
                    boardViewCell.Tribe = cell.TribeBonus;
                } else if (cell.IsDmgCell || cell.IsHealCell || cell.IsSAvoidCell || cell.IsQuestionCell) {
                    boardViewCell.SpecialCellType = cell.SpecialCellType;
                }
                boardViewCell.SpecialCellOwner = cell.SpecialCellOwner;
            });
        }

        /// <summary>
        /// Clocks are not rebuilt on the first startup of a multi-stage battle, nor on a retry that
        /// consumed star dust.
        /// </summary>
        private static IEnumerator RecoveryClockView(BattleSnapShoot snapshoot) {
            if(snapshoot == null)
            {
                return Routine2.Empty();
            }
            else if(snapshoot.IsStartupOnMultipleBattleStage)
            {
                // マルチステージバトルの初回Startup時
                return Routine2.Empty();
            }
            else if(snapshoot.IsRetryWithComsumedStartDust)
            {
                // マルチステージバトルのリトライ時の微塵消費Startup時
                return Routine2.Empty();
            }

            GameMaster gm = snapshoot.GameMaster;
            if(gm == null)
            {
                return Routine2.Empty();
            }
            TurnStateMachine stm = gm.TStateMachine;
            if(stm == null)
            {
                return Routine2.Empty();
            }
            
            // Watchers in state "10B" whose UqId contains "_conv" are skipped. Each remaining
            // watcher's Clock target gives the skill definition, which is then matched to a live
            // skill.
            stm.GetState("10B")
                .InvokingSkills
                .Where(skill => !skill.UqId.Contains("_conv"))
                .ToList()
                .ForEach(delegate (ISkill watcher) {
                Clock clk = watcher.Effect as Clock;
                AbstractClockSkillDef watcherDef = clk.Target as AbstractClockSkillDef;
                if (watcherDef == null) {
                    return;
                }

                // The cast to object makes this a reference comparison, so only the very same
                // definition instance matches. When none matches, null is passed on.
                ISkill skill = stm.AllSkills.FirstOrDefault(s => (object)s.SkillDef == watcherDef);
                
                BattlePresentation.AddClockView(skill, clk.Duration);
            });

            // Skills in state "2L" get a clock view with duration 0, and their cell starts
            // blinking.
            stm.GetState("2L").InvokingSkills.ForEach(delegate (ISkill clockbomb)
            {
                BattlePresentation.AddClockView(clockbomb, 0);
                GameBoardView.Instance.GetCellByLocation(clockbomb.Location).StartBlinkClockView();
            });

            // Views are only added above; they are shown together here.
            return AbstractClockView.ShowAll();
        }

        private static IEnumerator RecoveryHpBar(BattleSnapShoot snapshoot) {
            if(snapshoot == null)
            {
                return Routine2.Empty();
            }
            else if(snapshoot.IsStartupOnMultipleBattleStage)
            {
                // マルチステージバトルの初回Startup時
                return Routine2.Empty();
            }
            else if(snapshoot.IsRetryWithComsumedStartDust)
            {
                // マルチステージバトルのリトライ時の微塵消費Startup時
                return Routine2.Empty();
            }

            GameMaster gm = snapshoot.GameMaster;
            return RecoveryHpBar(gm);
        }
        /// <summary>
        /// Public, so callers holding only a GameMaster can rebuild kept protections without the
        /// multi-stage checks of the snapshot overload.
        /// </summary>
        public static IEnumerator RecoveryHpBar(GameMaster gm) {
            if (gm == null) {
                return Routine2.Empty();
            }
            TurnStateMachine stm = gm.TStateMachine;
            if (stm == null) {
                return Routine2.Empty();
            }

            // A kept, alive, non-prevented skill qualifies when it passes the PR_S check without
            // being a piece-flipped trigger, or passes DSCL_S. Lifetime watchers, clock bombs and
            // clock-bomb watchers are always left out.
            return Routine2.Parallel(stm.AllSkills.Where(skill => (
                        SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && !SkillUtils.IsPieceFlippedTrigger(skill.SkillDef)
                        || SkillUtils.SkillVerification(skill, SkillVerificationType.DSCL_S)
                        ) && skill.IsKeep && !skill.IsPrevented && !skill.IsDead && !(skill.SkillDef is LifeTimeWatcherDef) && !(skill.SkillDef is ClockBombDef) && !(skill.SkillDef is ClockBombWatcherDef)).Select(delegate (ISkill protection) {
                            // A skill whose Region differs from the player's region goes on the
                            // enemy HP bar, and all others on the player's.
                            return (protection.Region != gm.PlayersRegion) ? EnemyUI.Instance.Hpbar.AddKeepProtection(protection) : PlayerUI.Instance.Hpbar.AddKeepProtection(protection);
                        })
                );
        }

        /// <summary>
        ///pl・ex毎のステータスアイコン回復処理
        /// </summary>
        /// <returns>The status icons.</returns>
        /// <param name="snapshoot">Snapshoot.</param>
        private static IEnumerator RecoveryStatusIcons(BattleSnapShoot snapshoot) {
            // Adds a status icon for each primary skill that needs one and is alive and not
            // prevented, with all icons added in parallel.
            GameMaster gm = snapshoot.GameMaster;
            return Routine2.Parallel(gm.TStateMachine.AllSkills.Where(s => (s.NeedIcon && !s.IsDead && !s.IsPrevented && s.IsPrimary)).Select(
                                        s => StatusIconPresentation.AddStatusIcon(s, gm.PlayersRegion, false)
                                    ));
        }

        private static IEnumerator RecoveryCurse(BattleSnapShoot snapshoot) {
            var stm = snapshoot.GameMaster.TStateMachine;
            var backstage_player = snapshoot.GameMaster.PlayersDeck.BackStage;
            var backstage_enemy = snapshoot.GameMaster.OpponentsDeck.BackStage;
            // Cards picked by state "2M" skills that have a SpecificPicker are grouped, so a card
            // picked by three such skills forms one group of count 3.
            return Routine2.Parallel(
                stm.GetState("2M")
                    .InvokingSkills
                    .Select(EvdeMex.App.ReversiD.Battles.Core.Skills.SkillUtils.GetMethod<SpecificPicker>)
                    .Where(method => method != null)
                    .Select(specificPicker => specificPicker.Value<IBattleCard>())
                    .GroupBy(battleCard => battleCard)
                    .Select(group => {
                        var card = group.Key;
                        if (card == null) {
                            return Routine2.Empty();
                        }
                        string uqid = card.UqId;
                        // The player's backstage is searched first. A card in neither backstage,
                        // or a null card, gives no effect.
                        if (backstage_player.AllEntries.Any(bsPiece => bsPiece.UqId == uqid)) {
                            // The group size is passed through, so each card gets one call
                            // covering all its curses rather than one call per curse.
                            return PlayerUI.Instance.CurseEffect( uqid, 0, group.Count() );
                        } else {
                            if (backstage_enemy.AllEntries.Any(bsPiece => bsPiece.UqId == uqid)) {
                                return EnemyUI.Instance.CurseEffect( uqid, 0, group.Count() );
                            } else {
                                return Routine2.Empty();
                            }
                        }
                    })
            );
        }
    }
}
