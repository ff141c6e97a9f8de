using System;
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// The entry into a quest battle, made by the battle scene when it starts: the enemy decks of
    /// the stage are fetched (/battle/enemydeck), the battle is registered with the server
    /// (/battle/start), and both sides' decks are stored in DeckRegistry, one copy a wave.
    /// The main scene hands over the player's deck (MainBattleBridge.SetBattleInfo sets
    /// <see cref="PlayersDeck"/>) before it moves to the battle scene.
    /// </summary>
    public static class QuestEntry
    {
        /// <summary>
        /// The deck the player chose for the quest, converted to a battle deck; null when no quest
        /// was chosen (tutorial, PvP).
        /// </summary>
        public static IDeck PlayersDeck { get; set; }

        /// <summary>
        /// The battle number the server gave at /battle/start; null before it answered.
        /// </summary>
        public static string BattleNo { get; private set; }

        /// <summary>
        /// The start model of the last /battle/start answer.
        /// </summary>
        public static ImmutableBattleStartModel StartModel { get; private set; }

        /// <summary>
        /// True when the battle scene has to make the entry: a quest whose decks are not stored yet.
        /// </summary>
        public static bool IsRequired
        {
            get
            {
                return PlayersDeck != null && !DeckRegistry.Instance.HasEnemyDecks;
            }
        }

        /// <summary>
        /// The enemy decks of the answer of /battle/enemydeck: its "enemy_decks" array (one entry
        /// a wave: { "card": [...], "board_id", "stage_asset_id", "bgm", "boss_image_index" }),
        /// or the answer itself when it is that array.
        /// </summary>
        public static JSONNode EnemyDecksOf(JSONNode answer)
        {
            if (answer == null)
            {
                return null;
            }
            var decks = answer["enemy_decks"];
            if (decks != null && decks.Count > 0)
            {
                return decks;
            }
            decks = answer["decks"];
            if (decks != null && decks.Count > 0)
            {
                return decks;
            }
            return answer;
        }

        /// <summary>
        /// The stamps the computer may send (each wave's "stamp" list) as the opponent's page of a
        /// stamp set, the form PvPEntry hands the environment from /pvpbattle/start.
        /// </summary>
        private static JSONNode StampSetOf(JSONNode enemyDecks)
        {
            var page = new JSONClass();
            page["set_no"].AsInt = 1;
            page["stamp"] = new JSONArray();
            foreach (JSONNode wave in enemyDecks.Childs)
            {
                foreach (JSONNode stamp in wave["stamp"].Childs)
                {
                    page["stamp"].Add(stamp);
                }
            }
            var stampSet = new JSONClass();
            stampSet["owner"] = new JSONArray();
            stampSet["opponent"] = new JSONArray();
            stampSet["opponent"].Add(page);
            return stampSet;
        }

        /// <summary>
        /// Runs the entry; <paramref name="onError"/> gets the message when the server refuses the
        /// start. On success DeckRegistry holds the player's deck for every wave (with the extra
        /// battles) and the enemy deck of each wave, and the environment knows each wave's board.
        /// </summary>
        public static IEnumerator Run(IBattleEnv env, Action<string> onError)
        {
            var deck = PlayersDeck;
            if (deck == null)
            {
                if (onError != null) onError("沒有選擇牌組。");
                yield break;
            }

            var rgen = new StandardRandomSeedGenFactory().Create();

            var enemyDone = false;
            JSONNode enemyDecks = null;
            APIProxy.API_EnemyDeckAPI(env, (api, json) =>
            {
                enemyDecks = EnemyDecksOf(json);
                enemyDone = true;
            });
            while (!enemyDone) yield return null;

            if (enemyDecks == null || enemyDecks.Count == 0)
            {
                if (onError != null) onError("找不到對手的牌組。");
                yield break;
            }
            DeckRegistry.Instance.RegisterEnemyDecks(enemyDecks, rgen);
            env.RegisterBoardInfo(enemyDecks);
            env.SetAvailableStamp(StampSetOf(enemyDecks), true);

            var startDone = false;
            string error = null;
            APIProxy.API_BattleStart(env, deck,
                (api, model) =>
                {
                    StartModel = model;
                    BattleNo = model.BattleNo;
                    // The stamina the stage took and its recovery, which the home's header shows: the user's data asked again.
                    UserManager.Instance.RetrieveUserData(null, true);
                    env.SetStageOptions(model.HaveChanceFirstPlayReward, model.IsRetryEnable, model.CanClearCount);
                    if (!string.IsNullOrEmpty(model.BattleBgm) || !string.IsNullOrEmpty(model.WinBgm) || !string.IsNullOrEmpty(model.LoseBgm))
                    {
                        env.SetBattleBGM(model.BattleBgm, model.WinBgm, model.LoseBgm, model.StageSelectClick);
                    }
                },
                (api, apiError) =>
                {
                    error = apiError == null || string.IsNullOrEmpty(apiError.Message) ? "無法開始對戰。" : apiError.Message;
                },
                () => startDone = true);
            while (!startDone) yield return null;

            if (error != null)
            {
                Debug.LogWarning("QuestEntry: /battle/start failed: " + error);
                DeckRegistry.Instance.Destroy();
                if (onError != null) onError(error);
                yield break;
            }

            // Each wave (the extra battles too) plays with its own shuffled copy of the deck; the
            // helper's card joins the player's back stage.
            DeckRegistry.Instance.RegisterPlayersDecks(Math.Max(env.WavesWithExtra, enemyDecks.Count), deck, true, rgen, env.HelperCard);
        }

        /// <summary>
        /// Gives the battle the server's number, once, at the start of its first wave.
        /// </summary>
        public static void ApplyBattleNo(Battle battle)
        {
            if (battle == null || string.IsNullOrEmpty(BattleNo))
            {
                return;
            }
            if (battle.WaveID == 1 && battle.TryCount == 1 && battle.BattleNO != BattleNo)
            {
                battle.Start(BattleNo);
            }
        }

        public static void Clear()
        {
            PlayersDeck = null;
            BattleNo = null;
            StartModel = null;
        }
    }
}
