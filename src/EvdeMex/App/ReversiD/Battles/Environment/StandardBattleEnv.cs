/*
 * Holds the settings of one battle, either a PvE quest stage or a PvP match. Which Initialize
 * overload is called decides which, and also sets IsPvE and IsPvP. Tables keyed by wave for board
 * and stage art, music and boss images are filled from the enemy deck response through
 * RegisterBoardInfo, and each falls back to a default when a wave has no entry. The Inject methods
 * write the area, stage, world and helper into request JSON. Once StartExtraBattle is called, the
 * stage name and the last wave change to include the extra waves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    /// <summary>
    /// バトル環境
    /// What a battle is fought in: the quest's area and stage (or a PvP match), its waves and the
    /// board and stage art of each, the helper, the music, the boss's lines, the stamps and the
    /// extra battle. The main side fills it before the battle scene starts; the requests of the
    /// battle start and the enemy decks take their parameters from it.
    /// </summary>
    public class StandardBattleEnv : IBattleEnv
    {
        /// <summary>
        /// Keyed by wave number, starting at 1, in the order the waves arrive.
        /// </summary>
        [JsonProperty] private readonly Dictionary<int, BattleEnvVO> _waveEnvs = new Dictionary<int, BattleEnvVO>();
        [JsonProperty] private readonly Dictionary<int, string> _waveBgms = new Dictionary<int, string>();
        [JsonProperty] private readonly Dictionary<int, int> _bossImageIndexes = new Dictionary<int, int>();
        [JsonProperty] private List<IBonus> _bonusList = new List<IBonus>();
        [JsonProperty] private BattleEventType _eventType;
        [JsonProperty] private string _towerSeason;
        [JsonProperty] private string _pvpEventName;

        public static IBattleEnv Create()
        {
            return new StandardBattleEnv();
        }

        /// <summary>
        /// These defaults hold until an Initialize call: one wave, retry allowed, empty boss lines
        /// and a fresh stamp proxy.
        /// </summary>
        public StandardBattleEnv()
        {
            AreaEnv = Env.HEAVEN;
            Waves = 1;
            WavesWithExtra = 1;
            IsRetryEnable = true;
            BossSerif = new BossSerif(null, null, null);
            StampProxy = new StampProxy();
        }

        public void Initialize(ulong userId, PvEHelper pvEHelper)
        {
            // This two-argument form is the PvP overload with no event name.
            Initialize(userId, pvEHelper, null);
        }

        public void Initialize(ulong userId, PvEHelper pvEHelper, string pvpEventName)
        {
            UserId = userId;
            PvEHelper = pvEHelper;
            _pvpEventName = pvpEventName;
            // Marks the battle as PvP and resets both wave counts to 1. Area and stage fields are
            // left as they were.
            IsPvP = true;
            IsPvE = false;
            Waves = 1;
            WavesWithExtra = 1;
        }

        public void Initialize(ulong userId, PvEHelper pvEHelper, int areaID, Env areaEnv, Tribe areaBossTribe, string areaName, string stageID, string stageName, int waves, int wavesWithExtra, List<IBonus> bonusList, bool isBonusArea = false, BattleEventType eventBattleType = BattleEventType.UNKNOWN, string battleBGM = null, string winBGM = null, string loseBGM = null, string stageSelectClick = null, string towerSeason = null, string worldID = null)
        {
            UserId = userId;
            PvEHelper = pvEHelper;
            AreaID = areaID;
            AreaEnv = areaEnv;
            AreaBossTribe = areaBossTribe;
            AreaName = areaName;
            StageID = stageID;
            StageName = stageName;
            Waves = waves;
            // The wave count with the extra battle is never below the normal count: 3 waves with
            // wavesWithExtra 0 give 3.
            WavesWithExtra = Math.Max(waves, wavesWithExtra);
            // A null bonus list becomes an empty one.
            _bonusList = bonusList ?? new List<IBonus>();
            IsBonusArea = isBonusArea;
            _eventType = eventBattleType;
            _towerSeason = towerSeason;
            WorldID = worldID;
            IsPvE = true;
            IsPvP = false;
            SetBattleBGM(battleBGM, winBGM, loseBGM, stageSelectClick);
        }

        /// <summary>
        /// /battle/start: the area, stage and helper of the quest.
        /// </summary>
        public void Inject_BattleStartAPI_In(JSONClass json)
        {
            // area_id is always written. A null stage id is sent as an empty string.
            json["area_id"].AsInt = AreaID;
            json["stage_id"] = StageID ?? string.Empty;
            // world_id is sent only when one is set.
            if (!string.IsNullOrEmpty(WorldID))
            {
                json["world_id"] = WorldID;
            }
            // The helper's id and token are sent only when a helper is set. A null token is sent
            // as an empty string.
            if (PvEHelper != null)
            {
                json["helper_user_id"] = PvEHelper.ID.ToString();
                json["helper_token"] = PvEHelper.Token ?? string.Empty;
            }
        }

        /// <summary>
        /// /battle/enemydeck: the stage whose enemy decks are wanted.
        /// </summary>
        public void Inject_EnemyDeckAPI_In(JSONClass json)
        {
            json["area_id"].AsInt = AreaID;
            json["stage_id"] = StageID ?? string.Empty;
        }

        [JsonProperty] public bool IsPvE { get; private set; }
        [JsonProperty] public bool IsPvP { get; private set; }
        [JsonProperty] public ulong UserId { get; private set; }
        [JsonProperty] public int AreaID { get; private set; }
        [JsonProperty] public string AreaName { get; private set; }
        [JsonProperty] public Env AreaEnv { get; private set; }
        [JsonProperty] public Tribe AreaBossTribe { get; private set; }
        [JsonProperty] public string StageID { get; private set; }
        [JsonProperty] public string StageName { get; private set; }
        [JsonProperty] public int Waves { get; private set; }
        /// <summary>
        /// A battle counts as an event when its area is an event area or an event type was given.
        /// </summary>
        public bool IsEvent { get { return AreaEnv == Env.Event || _eventType != BattleEventType.UNKNOWN; } }
        /// <summary>
        /// Any battle with a non-empty tower season is a tower event.
        /// </summary>
        public bool IsTowerEvent { get { return !string.IsNullOrEmpty(_towerSeason); } }
        [JsonProperty] public bool IsExtremeBattle { get; private set; }
        [JsonProperty] public bool HasCustomOrder { get; private set; }
        [JsonProperty] public bool HaveChanceFirstPlayReward { get; private set; }
        [JsonProperty] public bool IsRetryEnable { get; private set; }
        [JsonProperty] public int ClearRestruction { get; private set; }
        [JsonProperty] public bool IsBonusArea { get; private set; }

        public string StageNameText(int waveId)
        {
            // During the extra battle, waves past the normal count are named with EXTRA. Otherwise
            // a multi-wave stage shows its wave: stage S at wave 2 of 3 gives "S 2/3", and a
            // single-wave stage shows just S.
            if (IsProgressExtraBattle && waveId > Waves)
            {
                return StageName + " EXTRA";
            }
            return Waves > 1 ? string.Format("{0} {1}/{2}", StageName, waveId, Waves) : StageName;
        }

        /// <summary>
        /// The board and stage art of each wave, from the enemy decks of the stage
        /// ([{ "card": [...], "board_id": "...", "stage_asset_id": "...", "bgm": "...",
        /// "boss_image_index": n }, ...], one for each wave in order).
        /// </summary>
        public void RegisterBoardInfo(JSONNode enemyDecks)
        {
            if (enemyDecks == null)
            {
                return;
            }
            // Waves are numbered from 1 in array order. A deck without board_id gets board "0",
            // and one without stage_asset_id gets an empty asset.
            var wave = 1;
            foreach (JSONNode node in enemyDecks.Childs)
            {
                var boardId = node["board_id"] == null ? "0" : node["board_id"].Value;
                var stageAssetId = node["stage_asset_id"] == null ? string.Empty : node["stage_asset_id"].Value;
                _waveEnvs[wave] = new BattleEnvVO(stageAssetId, boardId);
                // Empty bgm values are not stored, so GetSpecificBGM falls back to the battle BGM
                // for that wave.
                if (node["bgm"] != null && !string.IsNullOrEmpty(node["bgm"].Value))
                {
                    _waveBgms[wave] = node["bgm"].Value;
                }
                if (node["boss_image_index"] != null)
                {
                    _bossImageIndexes[wave] = node["boss_image_index"].AsInt;
                }
                if (node["stamp"] != null)
                {
                    // Stamps are attached to the VO just created for this wave.
                    _waveEnvs[wave].EnemyStampList = node["stamp"].Childs.Select(s => new EnemyStampVO(s)).ToList();
                }
                wave++;
            }
        }

        public void RegisterBoardInfo(string stageAssetID, string boardID)
        {
            // Sets only wave 1, replacing any entry there and leaving other waves alone.
            _waveEnvs[1] = new BattleEnvVO(stageAssetID, boardID);
        }

        public BattleEnvVO GetEnvByWaveId(int waveId)
        {
            BattleEnvVO vo;
            if (_waveEnvs.TryGetValue(waveId, out vo))
            {
                return vo;
            }
            // A wave with no entry uses the highest registered wave. With waves 1 and 2
            // registered, wave 4 gets wave 2's art; with none registered, it gets an empty asset
            // and board "0".
            return _waveEnvs.Count > 0 ? _waveEnvs[_waveEnvs.Keys.Max()] : new BattleEnvVO(string.Empty, "0");
        }

        public Env GetMapType(int waveId)
        {
            // The wave id is not used; every wave gets the area's environment.
            return AreaEnv;
        }

        public bool IsLastWave(int waveId)
        {
            // Before the extra battle the last wave is Waves, and after StartExtraBattle it is
            // WavesWithExtra. With 2 and 3, wave 2 is last until then, and wave 3 after.
            return waveId >= (IsProgressExtraBattle ? WavesWithExtra : Waves);
        }

        public void SetStageOptions(bool haveChanceFirstPlayReward, bool isRetryEnable, int canClearCount)
        {
            HaveChanceFirstPlayReward = haveChanceFirstPlayReward;
            IsRetryEnable = isRetryEnable;
            ClearRestruction = canClearCount;
        }

        /// <summary>
        /// HasHelper needs both a helper and its card. Without a helper, the other helper getters
        /// return empty, zero or null.
        /// </summary>
        public bool HasHelper { get { return PvEHelper != null && PvEHelper.HelperCard != null; } }
        public bool IsHelperFriend { get { return PvEHelper != null && PvEHelper.IsFriend; } }
        public string HelperName { get { return PvEHelper == null ? string.Empty : PvEHelper.Name; } }
        public int HelperWonCount { get { return PvEHelper == null ? 0 : PvEHelper.WonCount; } }
        public ulong HelperID { get { return PvEHelper == null ? 0 : PvEHelper.ID; } }
        [JsonProperty] public PvEHelper PvEHelper { get; private set; }
        public IBattleCard HelperCard { get { return PvEHelper == null ? null : PvEHelper.HelperCard; } }

        [JsonProperty] public string BattleBgm { get; private set; }
        [JsonProperty] public string WinBgm { get; private set; }
        [JsonProperty] public string LoseBgm { get; private set; }
        [JsonProperty] public string StageSelectClickSE { get; private set; }

        public void SetBattleBGM(string battleBgm, string winBgm, string loseBgm, string stageSelectClick)
        {
            BattleBgm = battleBgm;
            WinBgm = winBgm;
            LoseBgm = loseBgm;
            StageSelectClickSE = stageSelectClick;
        }

        public string GetSpecificBGM(int waveId)
        {
            string bgm;
            // A per-wave bgm from the enemy decks takes priority over the battle-wide one.
            return _waveBgms.TryGetValue(waveId, out bgm) ? bgm : BattleBgm;
        }

        [JsonProperty] public bool IsProgressExtraBattle { get; private set; }
        public ExtraBattleNotification ExtraBattle { get; private set; }
        [JsonProperty] public int WavesWithExtra { get; private set; }

        public void RegisterExtraInfo(JSONNode extraInfo)
        {
            SetExtraBattle(ExtraBattleNotification.Create(extraInfo));
        }

        public void SetExtraBattle(ExtraBattleNotification extraBattle)
        {
            ExtraBattle = extraBattle;
        }

        public void StartExtraBattle()
        {
            // Switches StageNameText and IsLastWave over to the extra waves. Nothing here switches
            // it back.
            IsProgressExtraBattle = true;
        }

        public int GetBossImageIndex(int waveId)
        {
            int index;
            // Waves without a boss_image_index use 0.
            return _bossImageIndexes.TryGetValue(waveId, out index) ? index : 0;
        }

        [JsonIgnore] public StampProxy StampProxy { get; private set; }

        public void SetAvailableStamp(JSONNode json, bool owner = true)
        {
            // A proxy is created first when none is held; StampProxy itself is left out of JSON
            // serialization.
            if (StampProxy == null)
            {
                InitializeStampProxy();
            }
            StampProxy.InjectStampTo(json, owner);
        }

        public void InitializeStampProxy()
        {
            StampProxy = new StampProxy();
        }

        public BossSerif BossSerif { get; private set; }

        /// <summary>
        /// True only when boss lines are held and they are not empty.
        /// </summary>
        public bool HasOpponentSerif { get { return BossSerif != null && !BossSerif.IsEmpty; } }

        public void RegisterBossSerif(JSONArray before, JSONArray after, JSONArray extra_after)
        {
            // Replaces any lines registered earlier.
            BossSerif = new BossSerif(before, after, extra_after);
        }

        [JsonProperty] public string WorldID { get; private set; }
    }
}
