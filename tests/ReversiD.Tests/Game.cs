using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReversiD.Tests
{
    /// <summary>
    /// The game as player/ starts it, once for the test run: the server stand-in, the title scene, then
    /// frames; a test taps by name as a person does and waits for what the screens show.
    /// </summary>
    public static class Game
    {
        private static bool sStarted;

        public static string DataDir { get { return Path.Combine(Application.streamingAssetsPath, "Jsons/Dev/_DummyAPI"); } }

        /// <summary>The folder where the server stand-in keeps the users' state (a new Server on it finds them as left).</summary>
        public static readonly string StateDir = Path.Combine(Path.GetTempPath(), "reversid-tests-state-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The game starts before any test runs: a test of the game's classes alone would otherwise make
        /// AppModel read the server's address before the server stand-in is up.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void StartFirst()
        {
            Start();
        }

        /// <summary>The server stand-in the game talks to.</summary>
        public static GameServer.Server Server { get; private set; }

        public static void Start()
        {
            if (sStarted) { return; }
            sStarted = true;
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", Path.Combine(Path.GetTempPath(), "reversid-tests-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("REVERSID_AES_KEY", Guid.NewGuid().ToString("N"));
            Player.Program.Setup();
            Server = GameServer.Server.Start(0, DataDir, StateDir);
            Environment.SetEnvironmentVariable("REVERSID_SERVER", Server.Url);
            SceneManager.LoadScene(ApplicationMain.TITLE_SCENE);
        }

        /// <summary>The game started and logged in (job 1), on the Main scene; login's popups (login bonus,
        /// notices) closed as a person would, unless the test looks at them (a tap can't reach what they cover).</summary>
        public static void StartAtHome(bool closePopups = true)
        {
            Start();
            if (SceneManager.GetSceneByName("Main").IsValid() || SceneManager.GetSceneByName("BattleMain").IsValid())
            {
                Home();
                return;
            }
            Assert.True(RunUntil(() => Stage.VisibleNames().Contains("start_btn")), "the title screen shows no start button");
            Tap("start_btn");
            Assert.True(RunUntil(() => SceneManager.GetSceneByName("Main").IsValid(), 60), "no Main scene after login:\n" + Texts);
            RunFor(3);
            // The first home's cup result display (top/info's cup_result) hides the tabs until it closes.
            RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 20);
            if (!closePopups) { return; }
            // The inbox's messages come after the home's popups (/member/message), each an alert of its own.
            var inbox = false;
            GameServer.Server.Replied += (path, data) => { if (path == "/member/message") { inbox = true; } };
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 60 && (RunUntil(() => Popup() != null, 3) || !inbox))
            {
                ClosePopup();
                RunFor(0.5);
            }
        }

        /// <summary>
        /// The home, settled, with nothing left over it that a test before left (the tests share one game):
        /// out of a battle and no PvP battle of this side to resume (LeaveBattle), a web page closed once
        /// loaded, an alert closed by its closing button, a modal or pushed screen closed, the battle tab's
        /// top shown, and its screen no longer locked.
        /// </summary>
        private static void Home()
        {
            LeaveBattle();
            Assert.True(RunUntil(() => {
                var names = Names();
                if (names.Contains("WebViewFooter"))
                {
                    if (WebViewObject.Shown != null) { WebViewObject.Shown.CallFromPage("hideIndicator"); }
                    Stage.Tap("close_btn");
                    RunFor(1);
                    return false;
                }
                if (Locked(null)) { return false; }
                if (ClosePopup()) { RunFor(1); return false; }
                var step = new[] { "ModalCloseButtonBackable", "close_btn", "cancel_btn", "back_btn" }.FirstOrDefault(names.Contains);
                // The home's view of a battle status asked before (a PvP battle's cool time or result to see) is left for a new home.
                if (step == null && (names.Contains("AIBattle") || names.Contains("AIBattleEnd"))) { step = "TAB_MENU"; }
                if (step == null && names.Contains("VSCPUButton")) { return true; }
                Stage.Tap(step ?? "TAB_PVP_BATTLE");
                RunFor(1);
                return false;
            }, 60), "not at home: " + string.Join(", ", Names()) + "\n" + Texts);
        }

        /// <summary>
        /// Out of a battle a test before left (its snapshots deleted, as a battle's end does, so none is
        /// resumed), on the Main scene; no PvP battle of this side unregistered on the server (a battle of
        /// this side a test left: its result registered here, a loss), and the battle status asked anew.
        /// </summary>
        public static void LeaveBattle()
        {
            if (SceneManager.GetSceneByName("BattleMain").IsValid())
            {
                BattleSnapShoot.DeletePvPSnapShoot();
                BattleSnapShoot.DeleteQuestSnapShoot();
                PvP.Instance.Destroy();
                ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                Assert.True(RunUntil(() => SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30), "no Main scene after the battle:\n" + Texts);
            }
            var left = Ask("/pvpbattle/penaltycheck")["data"];
            if (left["pvp_battle_no"] != null)
            {
                Assert.True(left["status"].Value != "penalty", "a PvP battle this side left first, under penalty: " + left.ToString());
                bool registered = false;
                var regist = new PvPBattleRegistAPI(UserManager.Instance.Session);
                regist.RegisterCallback((s, result) => registered = true, (s, e) => registered = true);
                regist.Send(left["pvp_battle_no"].Value, BattleResult.LOSE, false, 0, 0, 0, false, null, null);
                Assert.True(RunUntil(() => registered, 10), "the PvP battle left not registered");
            }
            BattleSnapShoot.DeletePvPSnapShoot();
            BattleMain.PvPSnapShoot = null;
            BattleTransition.Instance.ResetStatus();
        }

        /// <summary>The topmost shown alert button that closes its alert (關閉, 取消, 否: not one that leads on, such as a battle's 觀看結果), or null.</summary>
        private static AlertButton ClosingButton(DisplayObjectContainer container)
        {
            for (int i = container.visible ? container.numChildren - 1 : -1; i >= 0; i--)
            {
                var child = container.getChildAt(i);
                var button = child as AlertButton;
                if (button != null && button.visible && new[] { "關閉", "取消", "否" }.Contains(button.LabelName)) { return button; }
                if (child is DisplayObjectContainer && (button = ClosingButton((DisplayObjectContainer)child)) != null) { return button; }
            }
            return null;
        }

        /// <summary>
        /// Whether a stage lock (a screen still coming in, an answer awaited) lies over that object (else
        /// over any stage): a tap there goes to the lock's cover and is lost. Parts of the lock itself are not under it.
        /// </summary>
        private static bool Locked(DisplayObject target)
        {
            for (var p = target; p != null; p = p.parent) { if (p is StageLockView) { return false; } }
            var stages = Stage.all.ToList();
            return stages.Skip(target == null || target.stage == null ? 0 : Math.Max(0, stages.IndexOf(target.stage))).Any(ApplicationUtils.LockedStage);
        }

        /// <summary>Closes the popup shown as a person would: an alert by its closing button (not one that leads on,
        /// such as a PvP battle's 觀看結果), else by its button; the login bonus by a tap. False if none shows.</summary>
        private static bool ClosePopup()
        {
            var popup = Popup();
            if (popup == null) { return false; }
            var closing = popup == "DailyLoginBonusView" ? null : Stage.all.Reverse().Select(ClosingButton).FirstOrDefault(b => b != null);
            if (closing != null) { Stage.Tap(closing); } else { Stage.Tap(popup); }
            return true;
        }

        private static string Popup()
        {
            return Stage.VisibleNames().FirstOrDefault(n => n == "DailyLoginBonusView" || n.StartsWith("AlertButton_"));
        }

        /// <summary>Runs frames until done() or the time (real seconds) is over; HTTP answers come in real time.</summary>
        public static bool RunUntil(Func<bool> done, double seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) { return false; }
                HostLoop.RunFrame(1f / 30);
                Thread.Sleep(2);
            }
            return true;
        }

        public static void RunFor(double seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>Taps the visible display object (else clicks the active uGUI Button) of that name, then lets the screen settle a little.</summary>
        public static void Tap(string name)
        {
            // A screen still coming in (its stage locked) takes no tap: made once the lock is gone.
            RunUntil(() => { var target = Stage.Find(name); return target == null || !Locked(target); }, 30);
            Assert.True(Stage.Tap(name) != null || Player.Program.ClickButton(name), "no visible '" + name + "' among: " + string.Join(", ", Names()));
            RunFor(0.5);
        }

        /// <summary>Taps each name in turn once it shows; one that leads on is tapped again until the next shows
        /// (a screen still coming in takes no tap).</summary>
        public static void TapThrough(params string[] names)
        {
            for (var i = 0; i < names.Length; i++)
            {
                var name = names[i];
                Assert.True(RunUntil(() => Names().Contains(name), 20), "no " + name + ":\n" + Texts);
                Tap(name);
                if (i + 1 == names.Length) { return; }
                var next = names[i + 1];
                RunUntil(() => { if (RunUntil(() => Names().Contains(next), 5)) { return true; } if (Names().Contains(name)) { Tap(name); } return false; }, 30);
            }
        }

        /// <summary>Taps the N-th visible object of that name, in the order Stage.VisibleNames lists them.</summary>
        public static void Tap(string name, int n)
        {
            Tap(n == 1 ? name : name + " " + n);
        }

        /// <summary>What can be tapped: the visible display objects' names, then the active uGUI Buttons' (the home's menu).</summary>
        public static System.Collections.Generic.List<string> Names()
        {
            return Stage.VisibleNames().Concat(Player.Program.ButtonNames()).ToList();
        }

        /// <summary>Closes the popups login leaves (login bonus, notices) as a person would, until name shows.</summary>
        public static void ClosePopupsUntil(string name)
        {
            RunUntil(() => {
                if (ClosePopup()) { RunFor(0.5); }
                return Names().Contains(name);
            });
        }

        public static bool Shows(string text)
        {
            return Texts.Contains(text);
        }

        public static string Texts { get { return Player.Program.ShownTexts(); } }

        /// <summary>The reply of the server stand-in (the running one, or the one at url) to a path asked as the logged-in user (or the session's).</summary>
        public static JSONNode Ask(string path, JSONNode data = null, string url = null, string session = null)
        {
            var request = new JSONClass();
            request["session"] = session ?? EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.Session.Session;
            request["data"] = data ?? new JSONClass();
            using (var http = new System.Net.Http.HttpClient())
            {
                var body = new System.Net.Http.StringContent("data=" + request.ToString());
                string reply = http.PostAsync((url ?? Environment.GetEnvironmentVariable("REVERSID_SERVER")) + "/api" + path, body).Result.Content.ReadAsStringAsync().Result;
                EvdeMex.App.ReversiD.Utils.AESUtils.ToDecodeAndUnzip(ref reply);
                return JSON.Parse(reply);
            }
        }

        /// <summary>The data of a path's reply as the server stand-in's file holds it.</summary>
        public static JSONNode ServerData(string path)
        {
            return JSON.Parse(File.ReadAllText(Path.Combine(DataDir, path.TrimStart('/') + ".txt")))["data"];
        }
    }
}
