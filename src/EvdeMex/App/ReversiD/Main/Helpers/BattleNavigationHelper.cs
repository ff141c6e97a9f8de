/*
 * Sends the app from the main scene into the battle scene and keeps the little state needed when
 * the battle returns. Each entry point first calls ResetBattleJustBefore to clear state left by
 * the previous battle. It then sets ApplicationSettings.GameMode and loads the battle data into
 * MainBattleBridge. Last, directly or through a callback, it calls ToBattle, which runs a
 * coroutine that destroys the main view before switching to the BattleMain scene. ToMain and the
 * two JustBefore properties are shared static state. Only the CPU and PvP paths fill them, so the
 * reset must come before they are assigned.
 */
using System;
using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class BattleNavigationHelper
    {
        /// <summary>
        /// Holds which main-scene content the battle was entered from. Only MoveToCpuBattle and
        /// MoveToPvPBattle set it; every other path leaves it UNKNOWN from the reset.
        /// </summary>
        public static Content ToMain { get; set; }

        /// <summary>
        /// バトル終了後、ホームシーンへの返却なので状態を消さないといけない
        /// </summary>
        public static void ResetBattleJustBefore()
        {
            // ディスパッチャをリセット
            ToMain = Content.UNKNOWN;
            BattleAreaJustBefore = null;
            BattleStageJustBefore = null;

            // Clearing the quest result here means a result from the previous battle is never seen
            // by the next one.
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;
        }

        /// <summary>
        /// 初プレイへの遷移
        /// </summary>
        public static void MoveToFirstPlay()
        {
            // The reset comes first, so leftover ToMain, area and stage values from an earlier
            // battle are gone before the first-play mode is set.
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.FIRST_PLAY;

            // バトル情報を入れる
            if (FirstPlayHelper.Status != FirstPlayStatus.COMPETE)
            {
                // The bridge gets first-play battle info only while FirstPlayHelper.Status is not
                // COMPETE.
                MainBattleBridge.SetFirstPlayInfo();
            }

            ToBattle();
        }

        public static void MoveToHowToBattle(ICardDeck deck)
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.HOW_TO_BATTLE;
            // ToBattle runs inside the callback given to SetHowToBattle, so the scene switch
            // happens only when that call invokes it, not on return from this method.
            MainBattleBridge.SetHowToBattle(deck, () => { ToBattle(); });
        }


        /// <summary>
        /// No battle info is loaded into the bridge here; only the reset and the mode change come
        /// before the scene switch.
        /// </summary>
        public static void ResumeQuestBattle()
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.QUEST;
            ToBattle();
        }

        public static void ResumePvPBattle()
        {
            ResetBattleJustBefore();
            // With both flags cleared, BattleStatusHelper.HomePenaltyPvPAlertRequired and
            // HomePenaltyPvPCompleteAlertRequired depend on Status alone again.
            BattleStatusHelper.IsDisplayedHomePenaltyPvPAlert = false; // 再戦の時はリセットして（どのみち、ホームに戻ってとかになるし、再度押した時にアラート出して試合を続けさせる）
            BattleStatusHelper.IsDisplayedHomePenaltyCompleteAlert = false; // 再戦の時はリセットして（どのみち、ホームに戻ってとかになるし、再度押した時にアラート出して試合を続けさせる）
            ApplicationSettings.GameMode = GameMode.PVP;
            ToBattle();
        }

        public static void MoveToCpuBattle(ImmutableBattleModel battle)
        {
            ResetBattleJustBefore();

            // An area with IsEvent true gives EVENT_BATTLE_TERM; any other area gives
            // BASIC_BATTLE_TERM.
            ToMain = battle.SelectedArea.IsEvent ? Content.EVENT_BATTLE_TERM : Content.BASIC_BATTLE_TERM;
            BattleAreaJustBefore = battle.SelectedArea;
            BattleStageJustBefore = battle.SelectedStage;
            MainBattleBridge.SetBattleInfo(battle);
            ToBattle();
        }

        public static void MoveToPvPBattle(PvPPlayConnection play, PvPReadyType readyType, CardDeckModel ownDeck, CardDeckModel opponentDeck, PvPBattleOpponentModel opponent, bool isHost, string boardId, double matchingTimeSeconds, IPvPReadyInfoModel readyInfo)
        {
            ResetBattleJustBefore();

            // In the PvP path only the area is recorded; BattleStageJustBefore stays null from the
            // reset.
            BattleAreaJustBefore = readyInfo.TargetBattleArea;

            // 各バトルの遷移先の変更
            switch (readyType)
            {
                case PvPReadyType.CB:
                    ToMain = Content.CUSTOM_BATTLE_BATTLE_TERM;
                    break;
                case PvPReadyType.BW:
                    ToMain = Content.VS_PLAYER_TOP;
                    break;
                case PvPReadyType.CP:
                    ToMain = Content.VS_PLAYER_TOP;
                    break;
                case PvPReadyType.CS:
                    ToMain = Content.VS_PLAYER_TOP;
                    break;
                case PvPReadyType.CM:
                    ToMain = Content.CLASS_MATCH_TOP;
                    // Only CM applies the element correction, and it does so to both decks before
                    // the leader card is read and the decks are handed to the bridge.
                    ownDeck.ApplyElementCorrection(readyInfo.ElementCorrection);
                    opponentDeck.ApplyElementCorrection(readyInfo.ElementCorrection);
                    break;
                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                case PvPReadyType.QU:
                    ToMain = Content.PRACTICE_BATTLE_TOP;
                    break;
                default:
                    // Every ready type not listed above, including any added later to the enum,
                    // falls back to BATTLE_TOP.
                    ToMain = Content.BATTLE_TOP;
                    break;
            }

            // The opponent's leader card is taken from opponentDeck after any element correction.
            opponent.ChangeLeaderCard(opponentDeck.GetLeaderCard());
            if (readyInfo.TargetBattleArea != null)
            {
                // The silver bullet registry is set up and both decks are injected only when an
                // area is given; with a null area the registry is left as it was.
                SilverBulletRegistry.Initialize(readyInfo.TargetBattleArea.SilverBulletList);
                // The deck is turned into a List of ICard because InjectSilverBullet takes that
                // type; the same is done for the opponent's deck.
                SilverBulletRegistry.InjectSilverBullet(ownDeck.ToList().Cast<ICard>().ToList());
                SilverBulletRegistry.InjectSilverBullet(opponentDeck.ToList().Cast<ICard>().ToList());
            }
            // 各情報をブリッジに持たせる
            MainBattleBridge.SetBattleInfo(play,
                ownDeck,
                opponentDeck,
                UserManager.Instance.User.UserId.ToString(),
                UserManager.Instance.User.Username,
                isHost,
                boardId,
                matchingTimeSeconds,
                opponent,
                readyInfo.TargetBattleArea,
                readyType,
                readyInfo);

            ToBattle();
        }

        // ディスパッチャを戦闘準備画面から戦闘に変更
        private static void ToBattle()
        {
            // The result is cleared again because in the how-to path ToBattle runs later, from a
            // callback. The coroutine then destroys the main view fully before SwitchScene runs.
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;
            // リダイレクトディスパッチャを変更し、戦闘へ
            UnityUtils.StartCoroutine(
                (IEnumerator)Routine.Serial(
                    MainScene.Instance.DestroyView(),
                    Routine.Func(() => { ApplicationMain.Instance.SwitchScene(ApplicationScene.BattleMain); })
                )
            );
        }

        // ↓ 遷移確認のみに利用
        ////////////////////////////////////////////////
        public static IBattleArea BattleAreaJustBefore { get; private set; }
        /// <summary>
        /// Only MoveToCpuBattle sets this; every other path leaves it null.
        /// </summary>
        public static IBattleStage BattleStageJustBefore { get; private set; }
        ////////////////////////////////////////////////
    }

}
