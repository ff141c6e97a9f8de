/*
 * Saves the state of a quest or PvP battle to a file for each user, so the battle can be resumed,
 * and reads that file back. RecordSnapshoot copies the current GameMaster, decks and several
 * singleton registries into this object. Record then hands the object to a SerializeWorker, which
 * serializes it and writes it either on the caller's thread or on a thread-pool thread that a
 * coroutine polls. Load_Snapshoot returns the raw text for a mode, and DeserializeSnapshoot
 * rebuilds a snapshot from that text. The file path depends on GameMode and on the current
 * UserPrefs.UserId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Zenject;
using Newtonsoft.Json;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.PvPs;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// 戦闘再開のためのスナップショット
    /// </summary>
    public class BattleSnapShoot
    {
        /// <summary>
        /// Every instance, including one created for deserialization, gets its own GameMaster from
        /// a fresh Zenject container with BattleInstaller installed, so GameMaster is set before
        /// any saved data is read.
        /// </summary>
        public BattleSnapShoot(GameMode gameMode)
        {
            GameMode = gameMode;
            // Starting with NO_NEED_RECOVERY and an empty dictionary lets the query members work
            // on a snapshot that was never filled.
            RecoveryState = RecoveryState.NO_NEED_RECOVERY;
            DoneSetupBoardArrangement = new Dictionary<int, bool>();
            var container = new DiContainer();
            container.Install<BattleInstaller>();
            GameMaster = container.Resolve<GameMaster>();
        }

        /// <summary>
        /// A saved file read back: its GameMaster is filled into the one made here.
        /// </summary>
        [JsonConstructor]
        private BattleSnapShoot() : this(GameMode.UNKNOWN)
        {
        }
        #region Serializable Field
        public string AppVersion { get; set; }
        public State StartAt { get; set; }
        public RecoveryState RecoveryState { get; set; }
        public GameMode GameMode { get; set; }
        // Read back into the GameMaster the constructor made, which keeps its presentation.
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)] public GameMaster GameMaster { get; set; }
        public DeckRegistry Decks { get; set; }
        public PvP PvP { get; set; }        
        public Dictionary<int, bool> DoneSetupBoardArrangement { get; set; }
        public IBattleEnv BattleEnv { get; set; }
        public PieceAtlasTable PieceAtlasTable { get; set; }
        public RewardRegistry RewardRegistry { get; set; }
        #endregion

        /// <summary>
        /// Mode is not saved, so a loaded snapshot keeps the default value until the caller sets
        /// it, and IsRecovering reads false until then.
        /// </summary>
        [JsonIgnore]
        public SnapShootMode Mode { get; set; }

        public override string ToString()
        {
            return $"BattleSnapShoot:\n  state:{RecoveryState}\n  gameMode: {GameMode}\n  start at: {StartAt}\n  gameMaster:{(GameMaster == null ? string.Empty : GameMaster.ToString())}\n  ";
        }

        /// <summary>
        /// 保存したスナップショットをデシリアライズした際、不整合を解消するための処理。
        /// </summary>
        internal void FixReference()
        {
            // FixReference does nothing until both GameMaster and its TStateMachine exist.
            if (GameMaster == null)
                return;
            if (GameMaster.TStateMachine == null)
                return;
            var battleEnv = BattleEnvironment.Instance;
            // In quest mode, the environment's helper card is replaced by the card with the same
            // UqId from the player's deck, so both refer to one object. If no card matches,
            // FirstOrDefault sets it to null.
            if (battleEnv.HelperCard != null && GameMode == GameMode.QUEST)
                battleEnv.PvEHelper.HelperCard = GameMaster.PlayersDeck.AllCards.FirstOrDefault(card => card.UqId == battleEnv.HelperCard.UqId);
        }

        [JsonIgnore]
        public bool IsRecovering
        {
            get { return Mode == SnapShootMode.RECOVERY; }
        }

        [JsonIgnore]
        public bool IsRetryWithComsumedStartDust 
        {
            get { return RecoveryState == RecoveryState.RETRY_RECOVERING; }
        }

        [JsonIgnore]
        public bool IsStartupOnMultipleBattleStage
        {
            get { return RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING; }
        }

        public bool IsRecoveryStartAt(State battleState)
        {
            return StartAt == battleState;
        }

        public bool IsDoneToSetupBoardArrangement(int waveId)
        {
            // A wave id that was never recorded counts as not done. For example, with {3: false},
            // wave 3 and wave 5 both give false.
            return DoneSetupBoardArrangement.ContainsKey(waveId) && DoneSetupBoardArrangement[waveId];
        }

        public void RecordSnapshoot(RecoveryState recoveryState)
        {
            // ApplicationSettings decides whether anything is recorded, not this snapshot's own
            // GameMode.
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP)
                return;
            RecoveryState = recoveryState;
            // Always writes synchronously to the path for the current GameMode, and only the
            // recovery state changes before the write.
            Record(Path, false, true);
        }

        /// <summary>
        /// クエスト モードにて戦闘を再開するためのスナップショットを記録しておく。
        /// </summary>                             
        public void RecordSnapshoot(State battleState, GameMaster gameMaster, RecoveryState recoveryState, bool alsoSave = true, bool isAsync = true)
        {         
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModePvP)
                return;
            // If gameMaster is null, the history stays unchanged, but the singletons below are
            // still copied and the file is still written.
            UpdateHistory(battleState, gameMaster, recoveryState);
            // Outside PVP mode the PvP property keeps whatever value it already had.
            if (GameMode == GameMode.PVP)            
                PvP = PvP.Instance;                        
            BattleEnv = BattleEnvironment.Instance;
            PieceAtlasTable = PieceAtlasTable.Instance;            
            RewardRegistry = RewardRegistry.Instance;
            
            //ユーザーIDが変わっていた時、対戦を再開できないようにする。
            Record(Path, isAsync, alsoSave);
        }

        private void UpdateHistory(State battleState, GameMaster gameMaster, RecoveryState recoveryState)
        {
            if (gameMaster == null)
                return;
            RecoveryState = recoveryState;
            StartAt = battleState;
            GameMaster = gameMaster;
            Decks = DeckRegistry.Instance;            
            FixReference();
        }

        private void Record(string path, bool isAsync = true, bool alsoSave = true)
        {
            if(isAsync)
                SerializeAsync(path, alsoSave);             
            else
                Serialize(path, alsoSave);            
        }

        /// <summary>
        /// Runs on the caller's thread and returns only after serializing and, if alsoSave is set,
        /// writing.
        /// </summary>
        public void Serialize(string path, bool alsoSave)
        {
            AppVersion = "2.9.4";
            SerializeWorker worker = new SerializeWorker(this, path, alsoSave);
            worker.DoWork();
        }

        public void SerializeAsync(string path, bool alsoSave)
        {
            AppVersion = "2.9.4";
            SerializeWorker worker = new SerializeWorker(this, path, alsoSave);
            // The worker reads this object on a pool thread while the main thread can keep
            // running. WaitWorker checks the worker's volatile IsComp flag once per frame.
            ThreadPool.QueueUserWorkItem(obj => { worker.DoWork(); });
            UnityUtils.StartCoroutine(WaitWorker(worker));
        }

        /// <summary>
        /// DoWorkを非同期でまわしているので、Coroutineで待機し、以下の処理をコールバック的なかんじに使う。
        /// </summary>
        /// <param name="worker">シリアライズ処理を行っているSerializeWorkerインスタンス。</param>
        private System.Collections.IEnumerator WaitWorker(SerializeWorker worker)
        {
            // Ends at once if the work is already finished; otherwise it yields one frame per
            // check until IsComp becomes true.
            if (worker.IsComp)
                yield break;
            while (!worker.IsComp)
                yield return null;
            if (string.IsNullOrEmpty(worker.Serialized))
                yield break;
        }

        private string Path
        {
            // Any mode other than QUEST, including UNKNOWN, maps to the PvP file.
            get { return GameMode == GameMode.QUEST ? Path_Quest : Path_PvP; }
        }

        public static string Path_Quest
        {
            // The user id is one folder level, for example PersistentDataPath/<id>/questhistory,
            // so each user has a separate file.
            get { return string.Format("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, UserPrefs.UserId, "questhistory"); }
        }

        private static string Path_PvP
        {
            get { return string.Format("{0}/{1}/{2}", ApplicationMain.PersistentDataPath, UserPrefs.UserId, "pvphistory"); }
        }

        public static bool IsExistsQuestSnapshoot
        {
            get 
            {
                FileInfo fi = new System.IO.FileInfo(Path_Quest);
                return fi.Exists;
            }
        }

        public static bool IsExistsPvPSnapshoot
        {
            get
            {
                FileInfo fi = new System.IO.FileInfo(Path_PvP);
                return fi.Exists;
            }
        }

        /// <summary>
        /// Any error from the delete is swallowed, so callers never see a failure here.
        /// </summary>
        public static void DeletePvPSnapShoot()
        {
            try
            {
                System.IO.File.Delete(Path_PvP);
            }
            catch (Exception)
            {
            }
        }

        public static void DeleteQuestSnapShoot()
        {
            try
            {
                System.IO.File.Delete(Path_Quest);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// スナップショットのシリアライズされた文字列を取得する
        /// </summary>
        /// <param name="gameMode">ゲームモード</param>
        /// <returns>スナップショットのシリアライズされた文字列</returns>
        public static string Load_Snapshoot(GameMode gameMode)
        {
            // These checks cover only QUEST and PVP. Any other mode skips them and reads the PvP
            // path.
            if (gameMode == GameMode.QUEST && !IsExistsQuestSnapshoot)
                return null;
            if (gameMode == GameMode.PVP && !IsExistsPvPSnapshoot)
                return null;
            // A temporary snapshot is built only to get Path, which also installs a new container.
            var target = new BattleSnapShoot(gameMode);
            string path = target.Path;
            if (string.IsNullOrEmpty(path))
                return null;
            // Opening the file is outside the try, so a failure to open propagates. Only a failure
            // while reading returns null.
            using (StreamReader sr = new StreamReader(path))
            {
                try
                {
                    return sr.ReadToEnd();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public static BattleSnapShoot DeserializeSnapshoot(string serializedStr)
        {
            // Empty text and text that fails to parse both give null, so callers cannot tell a
            // missing snapshot from a corrupt one.
            if (string.IsNullOrEmpty(serializedStr)) return null;
            BattleSnapShoot result = null;
            try
            {
                result = serializedStr.DeSerialize<BattleSnapShoot>();
            }
            catch (Exception)
            {
                return null;
            }            
            return result;
        }
    }
}
