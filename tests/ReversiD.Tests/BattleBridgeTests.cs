using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using SimpleJSON;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// What the battle asks of the main side (MainBattleBridge), in a battle reached by taps: the
    /// class match's class-up (job 4; ClassMatchResultView calls CheckTutorialFlags with the class
    /// reached) shows once the panel of what BR_2 or BR_1 opens, whose OK sets the class's tutorial
    /// flag on the server (/member/tutorialprogress), which the next screens read.
    /// </summary>
    public class BattleBridgeTests
    {
        private static IEnumerable<DisplayObject> Descendants(DisplayObject d)
        {
            yield return d;
            var c = d as DisplayObjectContainer;
            if (c == null) { yield break; }
            for (var i = 0; i < c.numChildren; i++)
            {
                foreach (var x in Descendants(c.getChildAt(i))) { yield return x; }
            }
        }

        private static TutorialPanelView Panel()
        {
            return Stage.all.SelectMany(st => Descendants(st)).OfType<TutorialPanelView>().FirstOrDefault();
        }

        /// <summary>The user's flag of that tutorial set on the server, as a screen of the game sets it.</summary>
        private static void SetFlag(TutorialStatusBit bit, string value)
        {
            var done = false;
            UserManager.Instance.ProgressTutorialStatus(bit, value, p => done = true, e => done = true);
            Assert.True(Game.RunUntil(() => done, 20), "no answer of /member/tutorialprogress");
            Assert.Equal(value, TutorialHelper.ValueAt(bit));
        }

        private static List<JSONNode> Watch(Action run, double seconds)
        {
            var sent = new List<JSONNode>();
            Action<string, JSONNode> watch = (path, data) => { if (path == "/member/tutorialprogress") { lock (sent) { sent.Add(data); } } };
            GameServer.Server.Requested += watch;
            try
            {
                run();
                Game.RunFor(seconds);
            }
            finally
            {
                GameServer.Server.Requested -= watch;
            }
            lock (sent) { return sent.ToList(); }
        }

        /// <summary>The Battle scene of a quest, reached by taps from home, where the result screens run.</summary>
        private static void IntoABattle()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);
        }

        private static void LeaveTheBattle()
        {
            // As the battle's end does, without a snapshot to resume.
            if (SceneManager.GetSceneByName("BattleMain").IsValid())
            {
                BattleSnapShoot.DeleteQuestSnapShoot();
                ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            }
            Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
        }

        [Fact]
        public void AClassUpToBR2ShowsItsPanelOnceWhoseOKSetsTheClasssFlag()
        {
            IntoABattle();
            try
            {
                SetFlag(TutorialStatusBit.CLASS_UP_BR_2, TutorialHelper.REQUIRED);
                var sent = Watch(() =>
                {
                    MainBattleBridge.CheckTutorialFlags(ClassMatchId.BR_2);
                    Assert.True(Game.RunUntil(() => Panel() != null && Panel().visible, 20), "no tutorial panel:\n" + string.Join(", ", Stage.VisibleNames()));
                    var ok = Descendants(Panel()).First(d => d.name == "ok_btn");
                    Assert.True(Stage.Tap(ok) != null);
                    Assert.True(Game.RunUntil(() => Panel() == null, 20), "the panel stayed after its OK");
                }, 1);
                var progress = Assert.Single(sent);
                Assert.Equal((int)TutorialStatusBit.CLASS_UP_BR_2, progress["tutorial_no"].AsInt);
                Assert.Equal(TutorialHelper.COMPLETE, progress["value"].Value);
                Assert.Equal(TutorialHelper.COMPLETE, TutorialHelper.ValueAt(TutorialStatusBit.CLASS_UP_BR_2));

                // Its flag set, the same class-up shows nothing; nor does a class that opens nothing.
                sent = Watch(() =>
                {
                    MainBattleBridge.CheckTutorialFlags(ClassMatchId.BR_2);
                    MainBattleBridge.CheckTutorialFlags(ClassMatchId.SI_3);
                }, 3);
                Assert.Null(Panel());
                Assert.Empty(sent);
            }
            finally
            {
                LeaveTheBattle();
            }
        }
    }
}
