using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Meta;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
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

        /// <summary>
        /// A cup match's winner gets its result screen, tapped through to its back button: the
        /// registered result without cup data gives no cup reward to show, whatever rewards the
        /// battle's progress registered.
        /// </summary>
        [Fact]
        public void ACupMatchsWinnerWithoutACupRewardIsShownItsResult()
        {
            IntoABattle();
            var load = LinkageSWF.LoadSwfs(LinkageSWF.BATTLE_CLEAR);
            var pvpType = PvP.Instance.PvPType;
            IDisplay view = null;
            try
            {
                Assert.True(Game.RunUntil(() => !load.keepWaiting, 20), "the battle clear art did not load");
                PvP.Instance.SetPvPType(PvPType.CUP);
                RewardRegistry.Instance.SetRewards(new List<Reward> { Reward.Create(RewardType.GOLD, "gold", name: "100") }, new List<MutableCardModel>());
                MainBattleBridge.ConvertAndRegisterRewardModel(new ImmutableBattleResultModel(Game.ServerData("/pvpbattle/regist")));
                view = MainBattleBridge.CreatePvPResultView(BattleResult.WIN, RewardRegistry.Instance, false);
                Assert.IsType<CupResultView>(view);
                UnityUtils.StartCoroutine(view.Show());
                Assert.True(Game.RunUntil(() => {
                    if (Stage.VisibleNames().Contains("resultHit")) { Stage.Tap("resultHit"); }
                    Game.RunFor(0.5);
                    return Stage.VisibleNames().Contains("btn_top");
                }, 30), "the winner's cup result has no back button:\n" + string.Join(", ", Stage.VisibleNames()));
            }
            finally
            {
                if (view != null) { UniSWFUtils.RemoveFromDisplayList((DisplayObject)view); }
                PvP.Instance.SetPvPType(pvpType);
                MainBattleBridge.ConvertAndRegisterRewardModel(null);
                RewardRegistry.Destroy();
                LinkageSWF.UnloadSwfs(LinkageSWF.BATTLE_CLEAR);
                LeaveTheBattle();
            }
        }
    }
}
