/*
 * Describes the settings of one battle that the rest of the battle code reads: the user, PvE or
 * PvP mode, area, stage, wave counts, helper, music, stamps and boss lines. The three Initialize
 * overloads take more and more stage data. The Inject, Register and Set methods fill in data that
 * arrives later, mostly as SimpleJSON nodes. Values that change per wave are fetched by wave id
 * through GetEnvByWaveId, GetMapType, GetSpecificBGM and GetBossImageIndex.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Chat;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IBattleEnv
	{
		void Initialize(ulong userId, PvEHelper pvEHelper);
		void Initialize(ulong userId, PvEHelper pvEHelper, string pvpEventName);
		/// <summary>
		/// Every parameter after bonusList has a default, so a caller may stop after the bonus
		/// list. The plain wave count and the count with extra waves are passed separately.
		/// </summary>
		void Initialize(ulong userId, PvEHelper pvEHelper, int areaID, Env areaEnv, Tribe areaBossTribe, string areaName, string stageID, string stageName, int waves, int wavesWithExtra, List<IBonus> bonusList, bool isBonusArea = false, BattleEventType eventBattleType = BattleEventType.UNKNOWN, string battleBGM = null, string winBGM = null, string loseBGM = null, string stageSelectClick = null, string towerSeason = null, string worldID = null);
		void Inject_BattleStartAPI_In(JSONClass json);
		void Inject_EnemyDeckAPI_In(JSONClass json);

		bool IsPvE { get; }
		bool IsPvP { get; }
		ulong UserId { get; }
		int AreaID { get; }
		string AreaName { get; }
		Env AreaEnv { get; }
		Tribe AreaBossTribe { get; }
		string StageID { get; }
		string StageName { get; }
		int Waves { get; }
		bool IsEvent { get; }
		bool IsTowerEvent { get; }
		bool IsExtremeBattle { get; }
		bool HasCustomOrder { get; }
		bool HaveChanceFirstPlayReward { get; }
		bool IsRetryEnable { get; }
		int ClearRestruction { get; }
		bool IsBonusArea { get; }

		string StageNameText(int waveId);

		void RegisterBoardInfo(JSONNode enemyDecks);
		void RegisterBoardInfo(string stageAssetID, string boardID);

		BattleEnvVO GetEnvByWaveId(int waveId);
		Env GetMapType(int waveId);

		bool IsLastWave(int waveId);

		void SetStageOptions(bool haveChanceFirstPlayReward, bool isRetryEnable, int canClearCount);

		bool HasHelper { get; }
		bool IsHelperFriend { get; }
		string HelperName { get; }
		int HelperWonCount { get; }
		ulong HelperID { get; }
		PvEHelper PvEHelper { get; }
		Common.Interfaces.IBattleCard HelperCard { get; }

		string BattleBgm { get; }
		string WinBgm { get; }
		string LoseBgm { get; }
		string StageSelectClickSE { get; }
		void SetBattleBGM(string battleBgm, string winBgm, string loseBgm, string stageSelectClick);

		string GetSpecificBGM(int waveId);
		bool IsProgressExtraBattle { get; }
		ExtraBattleNotification ExtraBattle { get; }
		int WavesWithExtra { get; }
		void RegisterExtraInfo(JSONNode extraInfo);
		void SetExtraBattle(ExtraBattleNotification extraBattle);

		/// <summary>
		/// RegisterExtraInfo takes raw JSON and SetExtraBattle takes a built
		/// ExtraBattleNotification. StartExtraBattle takes no argument, so it works on whatever was
		/// set before it.
		/// </summary>
		void StartExtraBattle();
		int GetBossImageIndex(int waveId);

		StampProxy StampProxy { get; }
		void SetAvailableStamp(JSONNode json, bool owner = true);
		void InitializeStampProxy();

		BossSerif BossSerif { get; }
		bool HasOpponentSerif { get; }

		void RegisterBossSerif (JSONArray before, JSONArray after, JSONArray extra_after);
		string WorldID { get; }
	}
}
