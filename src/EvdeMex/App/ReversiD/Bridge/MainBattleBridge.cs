using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Bridge
{
    /// <summary>
    /// What the battle scene asks of the main part of the app: its dialogs and bars, the player's
    /// settings and tutorial flags, the battle's registration with the server and the result that
    /// came back (read by the result screens), and where the main scene resumes afterwards.
    /// </summary>
    public static class MainBattleBridge
    {
        public const int POSITIVE_INDEX = AbstractAlert.POSITIVE_INDEX;
        public const int NEGATIVE_INDEX = AbstractAlert.NEGATIVE_INDEX;

        /// <summary>
        /// The last quest battle's result, for the main screens.
        /// </summary>
        public static BattleResult QuestResult { get; set; }

        /// <summary>
        /// Achievement work left to run at the end of the battle, or null.
        /// </summary>
        public static Routine2 ArcievementTask { get; private set; }

        /// <summary>
        /// The registered battle's result from the server, read by the result screens.
        /// </summary>
        private static ImmutableBattleResultModel mResultModel;

        /// <summary>
        /// The white screen of FadeInWhiteOverlay, until it fades out.
        /// </summary>
        private static BackgroundView mWhiteOverlay;

        /// <summary>
        /// The battle's dialogs go on the front overlay stage (Overlay2DCamera), whose input stays
        /// on while the battle's own stage is stopped during play (the pass dialog); elsewhere on
        /// the stage UniSWFUtils gives.
        /// </summary>
        private static DisplayObjectContainer DialogLayer
        {
            get { return (DisplayObjectContainer)global::Overlay2DCamera.Stage ?? UniSWFUtils.StageRef; }
        }

        //----------------------------------------------
        // Dialogs, bars and views
        //----------------------------------------------
        public static IAlert CreateCommonDialog(string message, Action<IAlert, int> callback)
        {
            return Alert.Create(DialogLayer, null, message, callback);
        }

        public static IAlert CreateCommonDialog(string message, Action<IAlert, int> callback, string closeLabel, DisplayObjectContainer parent, string se)
        {
            return Alert.Create(parent ?? DialogLayer, null, message, callback, closeLabel ?? AbstractAlert.CLOSE_LABEL, se ?? "sfx_sys005");
        }

        public static IAlert CreateCommonDialog(string title, string message, string positiveLabel, string negativeLabel, Action<IAlert, int> callback)
        {
            return Alert.Create(DialogLayer, title, message, positiveLabel, negativeLabel, callback);
        }

        public static IAlert CreatePassDialog(string title, string message, Action<IAlert, int> callback)
        {
            return Alert.Create(DialogLayer, title, message, callback);
        }

        /// <summary>
        /// A two-button dialog for an offer (the extra battle): the caller shows it with ShowAt
        /// and reads IsSelectPositive.
        /// </summary>
        public static AbstractAlert ImageLinkAlert(string title, string message, string bannerUrl, string linkText,
            string positiveLabel, string negativeLabel, Action<IAlert, int> callback)
        {
            return new Alert(title, message, positiveLabel, negativeLabel, callback);
        }

        public static DisplayObjectContainer CreateNavigationBar(string title, PvPType pvpType)
        {
            // A battle's bar has no back: its button's callback would be null, which NavigationBar does not take.
            var nav = new NavigationBar(null);
            nav.Title = title;
            nav.HiddenBackButton = true;
            return nav;
        }

        public static DisplayObjectContainer CreateQuestNavigationBar(string title, bool isEvent)
        {
            // A battle's bar has no back: its button's callback would be null, which NavigationBar does not take.
            var nav = new NavigationBar(null);
            nav.Title = title;
            nav.HiddenBackButton = true;
            return nav;
        }

        public static void DestroyAppDisplayObjectContainer(DisplayObjectContainer container)
        {
            var app = container as AppDisplayObjectContainer;
            if (app != null)
            {
                app.Destroy();
            }
            else
            {
                UniSWFUtils.RemoveFromDisplayList(container);
            }
        }

        public static IProgressView CreateLoadingBar(Action<IProgressView> onCompleteEnd)
        {
            return new DownloadBarView(onCompleteEnd);
        }

        public static DisplayObjectContainer CreateCommonBG(bool dark)
        {
            return new BackgroundView(dark ? BackgroundStyle.BLACK : BackgroundStyle.PATTERN_BROWN);
        }

        /// <summary>
        /// The tips of Jsons/tips for the battle-start and loading screens: a quest's or a PvP
        /// battle's with the battle ones.
        /// </summary>
        public static IEnumerator CreateTipsView(DisplayObjectContainer parent, Action<IDestroyable> callback)
        {
            var tips = new HintPalletView(ApplicationSettings.IsGameModePvP ? HintType.PVP : HintType.QUEST);
            tips.ShowAt((string)null, parent);
            callback(tips);
            yield break;
        }

        public static void ShowLoading()
        {
            NativeIndicatorUtils.Appear();
        }

        public static void HideLoading()
        {
            NativeIndicatorUtils.Disappear();
        }

        /// <summary>
        /// A white screen over the battle fades in; fading out removes it.
        /// </summary>
        public static void FadeInWhiteOverlay(float duration)
        {
            if (mWhiteOverlay == null)
            {
                mWhiteOverlay = new BackgroundView(BackgroundStyle.WHITE);
                DialogLayer.addChild(mWhiteOverlay);
            }
            mWhiteOverlay.FadeIn(mWhiteOverlay, duration, 0f, true);
        }

        public static void FadeOutWhiteOverlay(float duration)
        {
            var overlay = mWhiteOverlay;
            mWhiteOverlay = null;
            if (overlay != null)
            {
                overlay.FadeOut(overlay, duration, 0f, true).OnComplete(() => UniSWFUtils.RemoveFromDisplayList(overlay));
            }
        }

        //----------------------------------------------
        // Settings
        //----------------------------------------------
        public static bool GetSettingStamp() { return DeviceSetting.EnabledStamp; }
        public static bool GetSettingBattleEffect() { return DeviceSetting.EnabledBattleEffect; }
        public static void SaveSettingStamp(bool value) { DeviceSetting.EnabledStamp = value; }
        public static void SaveSettingBattleEffect(bool value) { DeviceSetting.EnabledBattleEffect = value; }
        public static void SaveSettingBGM(bool value) { DeviceSetting.EnabledBGM = value; }
        public static void SaveSettingSE(bool value) { DeviceSetting.EnabledSE = value; }
        public static void SaveSettingVOICE(bool value) { DeviceSetting.EnabledVOICE = value; }

        public static string GetHomeBGM()
        {
            return ApplicationUtils.GetHomeBGM();
        }

        //----------------------------------------------
        // Tutorials
        //----------------------------------------------
        public static bool NeedTutorial(TutorialStatusBit bit)
        {
            return UserManager.Instance.User != null && TutorialHelper.ValueAt(bit) == TutorialHelper.REQUIRED;
        }

        /// <summary>
        /// Quest battles show the battle tutorials while any of BATTLE_1 to BATTLE_6 is pending.
        /// </summary>
        public static bool NeedQuestTutorial()
        {
            if (!ApplicationSettings.IsGameModeQuest)
            {
                return false;
            }
            foreach (var bit in new[] { TutorialStatusBit.BATTLE_1, TutorialStatusBit.BATTLE_2, TutorialStatusBit.BATTLE_3,
                                        TutorialStatusBit.BATTLE_4, TutorialStatusBit.BATTLE_5, TutorialStatusBit.BATTLE_6 })
            {
                if (NeedTutorial(bit))
                {
                    return true;
                }
            }
            return false;
        }

        public static void CreateTutorialPanel(TutorialStatusBit bit, Action completeCallback, float delay)
        {
            TutorialPanelViewController.Create(DialogLayer, bit, completeCallback, delay);
        }

        /// <summary>
        /// A class-up to BR_2 or BR_1 shows, once, the panel of what that class opens; its OK sets
        /// the class's tutorial flag (/member/tutorialprogress).
        /// </summary>
        public static void CheckTutorialFlags(ClassMatchId classId)
        {
            var bit = classId == ClassMatchId.BR_2 ? TutorialStatusBit.CLASS_UP_BR_2
                    : classId == ClassMatchId.BR_1 ? TutorialStatusBit.CLASS_UP_BR_1
                    : TutorialStatusBit.NONE;
            if (bit != TutorialStatusBit.NONE && NeedTutorial(bit))
            {
                CreateTutorialPanel(bit, null, 0.5f);
            }
        }

        //----------------------------------------------
        // Moving between main and battle
        //----------------------------------------------
        public static void SetBattleToMain(Content content)
        {
            BattleNavigationHelper.ToMain = content;
        }

        public static void CallResetBattleJustBefore()
        {
            BattleNavigationHelper.ResetBattleJustBefore();
        }

        /// <summary>
        /// A quest battle: the environment from the chosen area, stage, helper and bonuses, and
        /// the chosen deck for the battle scene's start (QuestEntry.PlayersDeck).
        /// </summary>
        public static void SetBattleInfo(ImmutableBattleModel battle)
        {
            ApplicationSettings.GameMode = GameMode.QUEST;
            ModelConvertor.ConvertBattleModel(battle);
            EvdeMex.App.ReversiD.Battles.Models.QuestEntry.PlayersDeck = battle.SelectedDeck == null ? null : ModelConvertor.ConvertDeckModel(battle.SelectedDeck);
        }

        public static void SetFirstPlayInfo()
        {
            EvdeMex.App.ReversiD.Battles.Models.QuestEntry.Clear();
            // A battle against the computer of one wave (the enemy moves first, as in a night area), with no area or stage of the quests, on the first board.
            BattleEnvironment.Instance.Initialize(UserManager.Instance.User.UserId, null, 0, Env.HELL, Tribe.UNKNOWN, string.Empty, string.Empty, string.Empty, 1, 1, null);
            BattleEnvironment.Instance.RegisterBoardInfo(string.Empty, "1");
        }

        public static void SetHowToBattle(ICardDeck deck, Action callback)
        {
            EvdeMex.App.ReversiD.Battles.Models.QuestEntry.Clear();
            // The how-to battle is the first stage of the first-play list (/battle/firstplaylist), played with the deck handed over.
            var api = new FirstPlayListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, list) =>
            {
                ModelConvertor.ConvertBattleModel(ImmutableBattleModel.Create(list[0], list[0].GetStageAt(0), deck, null, list[0].BonusList.List));
                EvdeMex.App.ReversiD.Battles.Models.QuestEntry.PlayersDeck = deck == null ? null : ModelConvertor.ConvertDeckModel(deck);
                if (callback != null)
                {
                    callback();
                }
            }, null);
            api.Send();
        }

        public static IEnumerator BackToTitle()
        {
            // The main scene starts over at its title when no battle destination is set.
            ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            yield break;
        }

        public static void ClearAll()
        {
            mResultModel = null;
            ArcievementTask = null;
        }

        public static void DisposeArcievementTask()
        {
            ArcievementTask = null;
        }

        //----------------------------------------------
        // Server calls
        //----------------------------------------------
        public static IEnumerator CallFirstPlayLogAPI(FirstPlayLogId id)
        {
            bool waiting = true;
            APIProxy.API_FirstPlayLog(id, (api, node) => waiting = false, (api, error) => waiting = false);
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Confirms the PvP battle with the server (/pvpbattle/check); success or failure runs when
        /// it answers (PvP.StartBattle waits on them).
        /// </summary>
        public static void CallPvPCheckAPI(string battleNo, Action success, Action failure)
        {
            APIProxy.CallPvPCheckAPI(battleNo,
                (api, model) => { if (success != null) success(); },
                (api, error) => { if (failure != null) failure(); });
        }

        /// <summary>
        /// Sends a quest battle's record (/battle/gamerecord, PvEBattleGameRecordAPI) with its
        /// result: 1 clear, -1 lose, 0 abort; a PvP battle's record goes to /pvpbattle/gamerecord
        /// (PvPBattleGameRecordAPI) under its battle's number.
        /// </summary>
        public static void SendBattleRecords(BattleRecords records)
        {
            var pvpStart = records == null ? null : records.Start as BattleStartRecordPvP;
            if (pvpStart != null)
            {
                var pvpApi = new PvPBattleGameRecordAPI(UserManager.Instance.Session);
                pvpApi.RegisterCallback(sender => { }, (sender, error) => { });
                pvpApi.Send(pvpStart.BattleNo, records.ToJson());
                return;
            }
            var start = records == null ? null : records.Start as BattleStartRecordPvE;
            if (start == null)
            {
                return;
            }
            var result = records.Clear > 0 ? BattleRecordPvEResult.CLEAR
                       : records.Clear < 0 ? BattleRecordPvEResult.LOSE
                       : BattleRecordPvEResult.ABORT;
            var api = new PvEBattleGameRecordAPI(UserManager.Instance.Session);
            api.RegisterCallback(sender => { }, (sender, error) => { });
            api.Send(start.BattleNo, start.BattleId, start.TryCount, result, records.ToJson());
        }

        public static void ConvertAndRegisterRewardModel(ImmutableBattleResultModel resultModel)
        {
            mResultModel = resultModel;
        }

        //----------------------------------------------
        // Result values for the result screens
        //----------------------------------------------
        /// <summary>
        /// Whether the event battle gave a reward for the result screens' reward view: the one
        /// ChoiceReward shows, from the result's event data.
        /// </summary>
        public static bool HasReward()
        {
            var node = EventNode;
            return node != null && node["reward"] != null;
        }

        /// <summary>The result's event data: the first of cup, custom battle, colosseum and BW that the
        /// registration answered (the result model holds an empty node for each it did not).</summary>
        private static JSONNode EventNode
        {
            get
            {
                if (mResultModel == null) return null;
                return System.Linq.Enumerable.FirstOrDefault(new[] { mResultModel.Cup, mResultModel.CB, mResultModel.Colosseum, mResultModel.BW }, n => n != null && n.Count > 0);
            }
        }

        private static int EventValue(string key)
        {
            var node = EventNode;
            return node == null || node[key] == null ? 0 : node[key].AsInt;
        }

        /// <summary>
        /// A point of the event's "point_detail" rows ({ "type": "win", "point": 10 }), read as
        /// ClassMatchVO reads its own; 0 when absent.
        /// </summary>
        private static int PointDetail(PointDetailEnum type)
        {
            var node = EventNode;
            if (node == null || node["point_detail"] == null)
            {
                return 0;
            }
            int point = 0;
            foreach (JSONNode row in node["point_detail"].Childs)
            {
                if (row["type"] != null && row["type"].Value.ToUpperInvariant() == type.ToString() && row["point"] != null)
                {
                    point = row["point"].AsInt;
                }
            }
            return point;
        }

        /// <summary>
        /// The player's win streak: the result's "continuous_win_cnt", or the count exchanged at
        /// the start of the match.
        /// </summary>
        public static int ContinuousWinCount()
        {
            var node = EventNode;
            if (node != null && node["continuous_win_cnt"] != null)
            {
                return node["continuous_win_cnt"].AsInt;
            }
            var pvp = PvP.Instance;
            return pvp.IsHost ? pvp.HostContinuousWinCount : pvp.GuestContinuousWinCount;
        }

        public static int OpponentRanking()
        {
            var pvp = PvP.Instance;
            return pvp.IsHost ? pvp.GuestRanking : pvp.HostRanking;
        }

        public static int ContinuousWinCountBonus() { return PointDetail(PointDetailEnum.CONTINUOUS_WIN_CNT); }
        public static int RankDiffCountBonus() { return PointDetail(PointDetailEnum.RANKING_DIFF); }
        public static int TotalBonus()
        {
            int total = 0;
            foreach (PointDetailEnum type in Enum.GetValues(typeof(PointDetailEnum)))
            {
                total += PointDetail(type);
            }
            return total;
        }
        public static int EventWinCount() { return EventValue("win_cnt"); }
        public static bool IsLastEventBattle() { return EventValue("is_last") != 0; }
        public static int CupBattleBonus(BattleResult result) { return PointDetail(result == BattleResult.WIN ? PointDetailEnum.WIN : PointDetailEnum.LOSE); }
        public static int CustomBattleBonus(BattleResult result) { return PointDetail(result == BattleResult.WIN ? PointDetailEnum.WIN : PointDetailEnum.LOSE); }

        //----------------------------------------------
        // Battle registration
        //----------------------------------------------
        /// <summary>
        /// Sends a wave's progress (/battle/progress) and hands its rewards (cards and gold) and
        /// any extra battle to success; on an error, failure runs after the error dialog.
        /// </summary>
        public static IEnumerator CallBattleProgressAPI(IBattleEnv env, Battle battle, IDeck deck, ReversalCountModel reversalCount, BattleKPIDTO kpi,
            Action<List<Reward>, List<MutableCardModel>, ExtraBattleNotification> success, Action failure)
        {
            bool waiting = true;
            APIProxy.API_BattleProgress(battle, reversalCount == null ? 0 : reversalCount.SimpleCount, kpi,
                (api, model) =>
                {
                    waiting = false;
                    var rewards = new List<Reward>();
                    var cards = new List<MutableCardModel>();
                    ConvertRewards(model.Reward, rewards, cards);
                    if (success != null) success(rewards, cards, model.ExtraBattle);
                },
                (api, error) =>
                {
                    waiting = false;
                    CreateCommonDialog(error.Message, (a, i) => { if (failure != null) failure(); });
                });
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Registers a quest battle's end (/battle/regist); success gets the server's result.
        /// </summary>
        public static Routine2 CallBattleRegistAPI(Battle battle, BattleKPIDTO kpi, Action<ImmutableBattleResultModel> success, Action failure)
        {
            return Routine2.FromEnumerator(CallBattleRegist(battle, kpi, success, failure));
        }

        private static IEnumerator CallBattleRegist(Battle battle, BattleKPIDTO kpi, Action<ImmutableBattleResultModel> success, Action failure)
        {
            bool waiting = true;
            APIProxy.API_BattleRegist(battle, kpi,
                (api, model) => { waiting = false; if (success != null) success(model); },
                (api, error) =>
                {
                    waiting = false;
                    CreateCommonDialog(error.Message, (a, i) => { if (failure != null) failure(); });
                });
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Registers a PvP battle's end (/pvpbattle/regist) with both sides' remaining HP. An
        /// error hands its server status text to onError; a success goes through
        /// RegisterPvPRewards.
        /// </summary>
        public static IEnumerator CallPvPRegistAPI(string battleNo, BattleResult result, bool useAuto, IDeck playersDeck, IDeck opponentsDeck,
            ReversalCountModel reversalCount, BattleKPIDTO kpi, bool isNPCPenalty, bool? opponentDisconnect, Action<string> onError,
            Action<IEnumerator, Penalty, BattleResult, bool, ImmutableBattleResultModel> onSuccess, Action onFriendSkip)
        {
            bool waiting = true;
            APIProxy.API_PvPRegist(battleNo, result, useAuto,
                playersDeck == null ? 0 : playersDeck.CurrentHP,
                opponentsDeck == null ? 0 : opponentsDeck.CurrentHP,
                reversalCount == null ? 0 : reversalCount.SimpleCount,
                isNPCPenalty, opponentDisconnect, kpi,
                (api, model) =>
                {
                    waiting = false;
                    RegisterPvPRewards(model, result, onSuccess, onFriendSkip);
                },
                (api, error) =>
                {
                    waiting = false;
                    string status = null;
                    if (error.RecievedNode != null && error.RecievedNode["status"] != null)
                    {
                        status = error.RecievedNode["status"].Value;
                    }
                    if (onError != null) onError(status ?? error.Message);
                });
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Merges a PvP result's currencies into the user, then hands it to callback: its campaigns, any
        /// penalty, the result, whether the opponent is a friend, and the model; with no callback, onFriendSkip runs.
        /// </summary>
        public static void RegisterPvPRewards(ImmutableBattleResultModel model, BattleResult result,
            Action<IEnumerator, Penalty, BattleResult, bool, ImmutableBattleResultModel> callback, Action onFriendSkip)
        {
            IEnumerator campaign = null;
            // The gold (and the other currencies) the result gives, which the home's header shows
            // on return, as a quest's registration merges them.
            if (model != null) UserManager.Instance.MergeDistRewards(model.DistRewards, false);
            if (model != null && model.Campaign != null && model.Campaign.Count > 0)
            {
                EvdeMex.App.ReversiD.Campaign.CampaignProxyFactory.Create(model.Campaign);
                campaign = Routine2.Empty();
            }
            if (model != null && model.IsFriend && onFriendSkip != null)
            {
                onFriendSkip();
            }
            if (callback != null)
            {
                callback(campaign, model == null ? null : model.Penalty, result, model != null && model.IsFriend, model);
            }
        }

        private static void ConvertRewards(ImmutableBattleRewardTotalModel reward, List<Reward> rewards, List<MutableCardModel> cards)
        {
            if (reward == null)
            {
                return;
            }
            if (reward.Gold > 0)
            {
                rewards.Add(Reward.Create(RewardType.GOLD, "gold", name: reward.Gold.ToString()));
            }
            if (reward.Cards != null)
            {
                foreach (var card in reward.Cards)
                {
                    rewards.Add(Reward.Create(RewardType.CARD, card.AssetId, card.Rarity, card.RarityType, card.IsFirstGet, card.Name_JP));
                    cards.Add(card.CopyAsMutableCardModel());
                }
            }
        }

        //----------------------------------------------
        // PvP
        //----------------------------------------------
        /// <summary>
        /// Gives the PvP match everything the battle scene needs from the main side.
        /// </summary>
        public static void SetBattleInfo(PvPPlayConnection play, CardDeckModel ownDeck, CardDeckModel opponentDeck, string userId, string username,
            bool isHost, string boardId, double matchingTimeSeconds, PvPBattleOpponentModel opponent, IBattleArea targetArea,
            PvPReadyType readyType, IPvPReadyInfoModel readyInfo)
        {
            ApplicationSettings.GameMode = GameMode.PVP;
            var user = UserManager.Instance.User;
            var area = readyInfo == null ? null : readyInfo.TargetBattleArea;
            bool isCupLastDay = false;
            if (area is CupAreaModel && area.ScheduleList != null)
            {
                // The cup's last day: its last battle term ends within a day (times in ms).
                var last = area.ScheduleList.GetLastBattleTerm();
                isCupLastDay = last != null && last.ToTime - APIClock.Instance.Now < 24d * 60 * 60 * 1000;
            }
            PvP.Instance.Initialize(
                isHost,
                play,
                userId,
                opponent.UserId.ToString(),
                username,
                opponent.Username,
                user.ClassMatchClassId.ToString(),
                opponent.ClassMatchClassId.ToString(),
                ModelConvertor.ConvertDeckModel(ownDeck),
                ModelConvertor.ConvertDeckModel(opponentDeck),
                readyType,
                matchingTimeSeconds,
                opponent.IsNPC,
                opponent.NPCDeckToken,
                area == null ? null : area.Id,
                readyInfo == null ? null : readyInfo.BonusList,
                isCupLastDay,
                ownDeck.TrialDeckId,
                opponentDeck.TrialDeckId,
                readyInfo == null ? null : readyInfo.TargetSeason,
                readyInfo == null ? null : readyInfo.TargetDate,
                user.LastClassRankId,
                opponent.LastClassRankId,
                area == null ? 0 : area.Num,
                readyInfo == null ? null : readyInfo.PvPGroup);
            BattleEnvironment.Instance.Initialize(user.UserId, CreateHelperAsOpponent(opponent));
            BattleEnvironment.Instance.RegisterBoardInfo(string.Empty, boardId);
            EvdeMex.App.ReversiD.Battles.Models.QuestEntry.Clear();
        }

        /// <summary>
        /// Fetches the opponent's public data (/pvpbattle/opponent) and hands it to callback.
        /// </summary>
        public static IEnumerator GetOpponentInfo(ulong opponentId, bool isOpponentNPC, Action<PvPBattleOpponentModel> callback)
        {
            bool waiting = true;
            APIProxy.CallPvPOpponentAPI(opponentId.ToString(), isOpponentNPC,
                (api, model) => { waiting = false; if (callback != null) callback(model); },
                (api, error) => { waiting = false; });
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The PvP opponent in the battle environment's helper slot.
        /// </summary>
        public static PvEHelper CreateHelperAsOpponent(PvPBattleOpponentModel opponent)
        {
            if (opponent == null)
            {
                return null;
            }
            return new PvEHelper
            {
                Name = opponent.Username,
                ID = opponent.UserId,
                WonCount = opponent.BattleWonCount,
                Rank = opponent.Rank,
                HelperCard = opponent.LeaderCard == null ? null : BattleCard.ConvertFromICard(opponent.LeaderCard),
                IsFriend = opponent.IsFriend
            };
        }

        /// <summary>
        /// Loads the board definitions (BattleBoardJSON) when the server has newer ones, and gives
        /// them to the battle's boards (GameBoardModel).
        /// </summary>
        public static IEnumerator GetGameBoardDef(Stage stage)
        {
            bool waiting = true;
            BattleBoardJSON.RetrieveJSONIfRequired(errorMessage => waiting = false);
            while (waiting)
            {
                yield return null;
            }
            GameBoardModel.InitializeBoardsWithJSON(BattleBoardJSON.JSON);
        }

        //----------------------------------------------
        // Rewards and messages after a battle
        //----------------------------------------------
        public static RewardPlateView CreateRewardPlateView()
        {
            return new RewardPlateView();
        }

        /// <summary>
        /// The reward the event battle gave, from the result's "reward".
        /// </summary>
        public static ImmutableRewardModel ChoiceReward()
        {
            var node = EventNode;
            return node == null || node["reward"] == null ? new ImmutableRewardModel() : new ImmutableRewardModel(node["reward"]);
        }

        public static IEnumerator ShowTowerRewardDialog(ImmutableRewardModel reward)
        {
            bool waiting = true;
            var alert = new RewardAlert("獲得獎勵", reward, (a, i) => waiting = false);
            alert.ShowAt(DialogLayer);
            while (waiting)
            {
                yield return null;
            }
        }

        public static IEnumerator ShowClassMatchReward(List<ImmutableRewardModel> rewards)
        {
            if (rewards == null || rewards.Count == 0)
            {
                return Routine2.Empty();
            }
            var texts = new List<string>();
            foreach (var reward in rewards)
            {
                texts.Add(reward.Text ?? reward.Name);
            }
            return ShowMessage("獲得獎勵", string.Join("\n", texts.ToArray()));
        }

        public static IEnumerator ShowGrandBattleMessageDialog(List<ResultMessageModel> messages)
        {
            var steps = new List<IEnumerator>();
            foreach (var message in messages)
            {
                steps.Add(ShowMessage(message.Title, message.Text));
            }
            return Routine2.Serial(steps.ToArray());
        }

        /// <summary>
        /// Shows the Lilia campaign's text; closing it stays on the battle top.
        /// </summary>
        public static void ShowLilliaDialog(JSONNode campaign, Action<Content> callback)
        {
            var data = new EvdeMex.App.ReversiD.Campaign.CamaignDataObject(campaign);
            Alert.Create(DialogLayer, data.CampaignTitle, data.CampaignText, (a, i) =>
            {
                if (callback != null) callback(Content.BATTLE_TOP);
            });
        }

        public static void ShowCardDetail(ImmutableCardModel card, Action onClose)
        {
            string text = card == null ? string.Empty : string.Format("{0}\nLv{1}  HP {2}  ATK {3}", card.Name_JP, card.Level, card.HP, card.ATK);
            Alert.Create(DialogLayer, null, text, (a, i) =>
            {
                if (onClose != null) onClose();
            });
        }

        /// <summary>
        /// Names the evolution item won, from the registered rewards.
        /// </summary>
        public static void ShowEvItemNamePlate(string rewardId, DisplayObject target, DisplayObjectContainer parent)
        {
            var registry = RewardRegistry.Instance;
            if (registry == null || registry.Rewards == null)
            {
                return;
            }
            var reward = registry.Rewards.Find(r => r.IsItem && r.AssetId == rewardId);
            if (reward != null)
            {
                Alert.Create(DialogLayer, null, reward.Name);
            }
        }

        /// <summary>
        /// Buys the continue item (VCItemId.CONTINUEGAME) on the battle's stage: onRetry runs once it is
        /// paid, before the done alert; callback gets whether it was (false on 否 or any failure).
        /// </summary>
        public static void UseContinueGameItem(Stage stage, Action<bool> callback, Action onRetry)
        {
            UseVCItemController controller = null;
            controller = new UseVCItemController(stage);
            controller.StartUseItem(null, VCItemId.CONTINUEGAME, isSuccess => { controller.Destroy(); callback(isSuccess); }, onRetry);
        }

        /// <summary>
        /// After a battle with a helper who is not yet a friend (and not an NPC), asks whether to
        /// send a friend request (/friend/apply); callback gets whether one was sent.
        /// </summary>
        public static void ApplyFriend(bool helperIsOpponentNPC, IBattleEnv env, Stage stage, Action<bool> callback)
        {
            if (helperIsOpponentNPC || env == null || !env.HasHelper || env.PvEHelper == null || env.PvEHelper.IsFriend)
            {
                if (callback != null) callback(false);
                return;
            }
            var helper = env.PvEHelper;
            var card = helper.HelperCard;
            var confirm = new FriendApplyAlert(helper.Name, helper.WonCount, card == null ? null : card.AssetId, card == null ? Tribe.UNKNOWN : card.Tribe, (alert, index) =>
            {
                if (index != POSITIVE_INDEX)
                {
                    if (callback != null) callback(false);
                    return;
                }
                APIProxy.CallFriendApplyAPI(helper.ID,
                    (api, friend) => AlertsFactory.CreateFriendApplySuccess(DialogLayer, (a, i) => { if (callback != null) callback(true); }),
                    (api, error) => CreateCommonDialog(error.Message, (a, i) => { if (callback != null) callback(false); }));
            });
            confirm.ShowAt(DialogLayer);
        }

        private static IEnumerator ShowMessage(string title, string message)
        {
            bool waiting = true;
            Alert.Create(DialogLayer, title, message, (a, i) => waiting = false);
            while (waiting)
            {
                yield return null;
            }
        }

        public static IDisplay CreatePvPResultView(BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            switch (PvP.Instance.PvPType)
            {
                case PvPType.CUP: return CupResultView.Create(null, result, rewardRegistry, isRecovering);
                case PvPType.CB: return CustomBattleResultView.Create(null, result, rewardRegistry, isRecovering);
                case PvPType.COLOSSEUM: return MissionResultView.Create(null, result, rewardRegistry, isRecovering);
                case PvPType.CLASS_MATCH:
                    // The class match's standing before and after, as the registered result gives it.
                    if (mResultModel != null) { PvP.Instance.SetClassMatch(mResultModel.ClassMatch, result); }
                    return PvP.Instance.ClassMatchRegistProxy.IsPromotionalMatch
                        ? EvdeMex.App.ReversiD.Views.ClassMatch.PromotionMatchResultView.Create(null, result, rewardRegistry, isRecovering)
                        : PvP.Instance.ClassMatchRegistProxy.IsRankingBattle
                        ? EvdeMex.App.ReversiD.Views.ClassMatch.RankingMatchResultView.Create(null, result, rewardRegistry, isRecovering)
                        : EvdeMex.App.ReversiD.Views.ClassMatch.ClassMatchResultView.Create(null, result, rewardRegistry, isRecovering);
            }
            return PvPResultView.Create(null, result, rewardRegistry, isRecovering);
        }
    }
}
