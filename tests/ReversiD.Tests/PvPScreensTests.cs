using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views.ClassMatch;
using pumpkin.display;
using SimpleJSON;
using UnityEngine.SceneManagement;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using TouchScript;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests
{
    // Job 4's PvP screens: the BW match's team entry and battle, the class match's promotion and ranking results,
    // the matched opponent's win streak.
    public class PvPScreensTests
    {
        /// <summary>
        /// A BW match by taps from the start: a new device (a second `player`) opens the BW match of
        /// the PvP tab, which shows the team entry, and enters the black team (/bwmatch/join with the
        /// match and "b"); it goes on the battle term of that team. This device, on the white team
        /// (entered the same way when not yet), searches too; both are matched and the battle opens
        /// on the start view of both players and both teams' names, each side's team and the match's
        /// team names coming from /pvpbattle/start.
        /// </summary>
        [Fact]
        public void BWMatchEnteredOnAChosenTeamIsPlayedWithBothTeams()
        {
            Game.StartAtHome();
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["bwmatch_id"] != null);
            var term = area["schedule"].Childs.First(t => t["term"].Value == "battle");
            var cell = "剩餘" + (long.Parse(term["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上";
            var info = Game.ServerData("/bwmatch/info");
            var requests = new List<Tuple<string, JSONNode>>();
            var replies = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> asked = (path, data) => { lock (requests) { requests.Add(Tuple.Create(path, data)); } };
            Action<string, JSONNode> answered = (path, data) => { lock (replies) { replies.Add(Tuple.Create(path, data)); } };
            GameServer.Server.Requested += asked;
            GameServer.Server.Replied += answered;
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                other.Tap("VSPlayerButton");
                // The BW match's cell, by the time its battle term has left (a text, as a finger finds it).
                Assert.True(other.Wait(() => other.Shows("EventCell"), 30), "no event cells on the other device:\n" + other.Log);
                other.Send("tap " + cell);
                other.Forget();
                other.Tap("b_entry_btn");
                var join = Find(requests, "/bwmatch/join");
                Assert.Equal(area["bwmatch_id"].Value, join["bwmatch_id"].Value);
                Assert.Equal("b", join["team"].Value);
                Assert.True(other.Wait(() => other.Shows("start_btn") && other.All.Any(l => l.Contains(info["b_team_name"].Value)), 30), "the other device is not on its team's battle term:\n" + other.Log);

                Game.ClosePopupsUntil("VSPlayerButton");
                WaitAndTap("VSPlayerButton");
                Assert.True(Game.RunUntil(() => Game.Shows(cell), 20), "no " + cell + ":\n" + Game.Texts);
                Game.Tap(cell);
                if (Game.RunUntil(() => Stage.VisibleNames().Contains("w_entry_btn") || Stage.VisibleNames().Contains("start_btn"), 20) && Stage.VisibleNames().Contains("w_entry_btn"))
                {
                    Game.Tap("w_entry_btn");
                }
                foreach (var name in new[] { "start_btn", "select_btn" })
                {
                    WaitAndTap(name);
                }
                foreach (var name in new[] { "start_btn", "select_btn" })
                {
                    other.Tap(name);
                }
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);
                // It opens on the start view: both players, and both teams by the match's names (this side's first).
                var faces = PvP.Instance.PlayerName + "  VS  " + PvP.Instance.OpponentName + "\n" + info["w_team_name"].Value + "  VS  " + info["b_team_name"].Value;
                Assert.True(Game.RunUntil(() => Game.Shows(faces), 60), "no start view of " + faces + ":\n" + Game.Texts);

                // The host starts it: its own team and the other's, and the match's names.
                var start = Find(replies, "/pvpbattle/start");
                var mine = PvP.Instance.IsHost ? start["owner_team"].Value : start["opponent_team"].Value;
                var theirs = PvP.Instance.IsHost ? start["opponent_team"].Value : start["owner_team"].Value;
                Assert.Equal(new[] { "w", "b" }, new[] { mine, theirs });
                Assert.Equal(info["w_team_name"].Value, start["w_team_name"].Value);
                Assert.Equal(info["b_team_name"].Value, start["b_team_name"].Value);
                Assert.True(Game.RunUntil(() => PvP.Instance.BWOwnerTeam != BWMatchTeam.UNKNOWN, 30), "no teams in the battle");
                Assert.Equal(BWMatchTeam.W, PvP.Instance.BWOwnerTeam);
                Assert.Equal(BWMatchTeam.B, PvP.Instance.BWOpponentTeam);
            }
            finally
            {
                GameServer.Server.Requested -= asked;
                GameServer.Server.Replied -= answered;
                other.Dispose();
                // Out of the battle, with no battle of this side left to resume.
                Game.LeaveBattle();
                Game.RunUntil(() => {
                    var names = Stage.VisibleNames();
                    if (names.Contains("VSCPUButton") && !names.Contains("SelectDeckViewFooter") && !names.Contains("back_btn")) { return true; }
                    var step = names.FirstOrDefault(n => n.StartsWith("AlertButton_")) ?? new[] { "close_btn", "cancel_btn", "back_btn" }.FirstOrDefault(names.Contains) ?? "TAB_PVP_BATTLE";
                    Stage.Tap(step);
                    Game.RunFor(1);
                    return false;
                }, 40);
            }
        }

        /// <summary>
        /// A promotion class match played by taps to its end between two devices (a second
        /// `player`): both search the class match with their class match deck, are matched, and
        /// play each side's moves (this device's by touches, the other's through its input, as the
        /// game's AI would choose them); this device's result screen is the promotion match's.
        /// </summary>
        [Fact]
        public void PromotionClassMatchPlayedByTwoDevicesEndsOnThePromotionResult()
        {
            Game.StartAtHome();
            FightAClassMatch(() => {
                Assert.True(Game.RunUntil(() => Stage.all.Any(st => Descendants(st).Any(d => d is PromotionMatchResultView)), 60), "no promotion match result:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                Assert.False(Stage.all.Any(st => Descendants(st).Any(d => d is ClassMatchResultView)));
            });
        }

        /// <summary>
        /// A class match fought from DI_0 (this side's user put there in the server stand-in's kept
        /// class match status, which /classmatch/info and the regist's "before" answer) by two devices
        /// is a ranking battle: it ends on the ranking match's result.
        /// </summary>
        [Fact]
        public void ClassMatchFoughtFromDI0EndsOnTheRankingMatchResult()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var had = Game.Server.PutInClass(me, ClassMatchId.DI_0);
            try
            {
                FightAClassMatch(() => {
                    Assert.True(Game.RunUntil(() => Stage.all.Any(st => Descendants(st).Any(d => d is RankingMatchResultView)), 60), "no ranking match result:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                    Assert.True(PvP.Instance.ClassMatchRegistProxy.IsRankingBattle);
                    Assert.False(Stage.all.Any(st => Descendants(st).Any(d => d is PromotionMatchResultView)));
                });
            }
            finally
            {
                Game.Server.PutInClass(me, had);
            }
        }

        /// <summary>
        /// Both devices search the class match with their class match deck by taps, are matched and
        /// play each side's moves to the end (PvPJobsTests.PlayBothSides); then ended() looks at this
        /// side's result, and the battle is left for the home.
        /// </summary>
        private static void FightAClassMatch(Action ended)
        {
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                Game.ClosePopupsUntil("VSPlayerButton");
                var taps = new[] { "VSPlayerButton", "classMatch_btn", "start_btn", "ArrowRight", "select_btn" };
                foreach (var name in taps)
                {
                    WaitAndTap(name);
                    if (name == "ArrowRight") { Game.RunFor(1); }
                }
                foreach (var name in taps)
                {
                    other.Tap(name);
                }
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);

                PvPJobsTests.PlayBothSides(other);
                ended();
            }
            finally
            {
                other.Dispose();
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    Game.RunUntil(() => {
                        var tap = new[] { "no_btn", "btn_top" }.FirstOrDefault(Stage.VisibleNames().Contains); if (tap != null) { Stage.Tap(tap); Game.RunFor(1); }
                        return !SceneManager.GetSceneByName("BattleMain").IsValid();
                    }, 30);
                }
                Game.LeaveBattle();
                Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
                Game.Tap("TAB_PVP_BATTLE");
            }
        }

        /// <summary>
        /// A class match battle outside a promotion match (the registered result's class_match
        /// without a promotion series) ends on the class match's result, not the promotion match's.
        /// </summary>
        [Fact]
        public void ClassMatchOutsideAPromotionEndsOnTheClassMatchResult()
        {
            Game.StartAtHome();
            var load = LinkageSWF.LoadSwfs(LinkageSWF.BATTLE_CLEAR);
            Assert.True(Game.RunUntil(() => !load.keepWaiting, 20), "the battle clear art did not load");
            var pvpType = PvP.Instance.PvPType;
            try
            {
                PvP.Instance.SetPvPType(PvPType.CLASS_MATCH);
                var regist = Game.ServerData("/pvpbattle/regist");
                regist["class_match"]["before"].Remove("promotion_battle");
                regist["class_match"]["after"].Remove("promotion_battle");
                MainBattleBridge.ConvertAndRegisterRewardModel(new ImmutableBattleResultModel(regist));
                Assert.IsType<ClassMatchResultView>(MainBattleBridge.CreatePvPResultView(BattleResult.LOSE, RewardRegistry.Instance, false));
                Assert.False(PvP.Instance.ClassMatchRegistProxy.IsPromotionalMatch);
            }
            finally
            {
                PvP.Instance.SetPvPType(pvpType);
                MainBattleBridge.ConvertAndRegisterRewardModel(null);
                LinkageSWF.UnloadSwfs(LinkageSWF.BATTLE_CLEAR);
            }
        }

        /// <summary>
        /// The matched opponent's plate (PvPBattleInfoView) shows its class match win streak (the
        /// served opponent's class_match_continuous_won_count) beside the opponent; an opponent with
        /// none shows no streak.
        /// </summary>
        [Fact]
        public void MatchedOpponentShowsItsWinStreak()
        {
            Game.StartAtHome();
            var load = LinkageSWF.LoadSwfs(LinkageSWF.PVP_READY, LinkageSWF.MAIN_ASSETS);
            Assert.True(Game.RunUntil(() => !load.keepWaiting, 20), "the ready art did not load");
            var served = Game.Ask("/pvpbattle/opponent")["data"]; // as served: its times filled in
            Assert.True(served["class_match_continuous_won_count"].AsInt > 0);
            foreach (var count in new[] { served["class_match_continuous_won_count"].AsInt, 0 })
            {
                served["class_match_continuous_won_count"].AsInt = count;
                var view = new PvPBattleInfoView(PvPReadyType.FN, new PvPBattleOpponentModel(served), "1", ok => { }, () => { }, s => { }, () => { });
                try
                {
                    var labels = Descendants(view).OfType<ContinuosWonLabel>().ToList();
                    if (count == 0)
                    {
                        Assert.Empty(labels);
                        continue;
                    }
                    var label = Assert.Single(labels);
                    Assert.Contains(Descendants(label).OfType<BitmapFontDisplay>(), n => n.String == count.ToString());
                }
                finally
                {
                    view.Destroy();
                }
            }
        }

        private static IEnumerable<DisplayObject> Descendants(DisplayObjectContainer container)
        {
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                yield return child;
                var inner = child as DisplayObjectContainer;
                if (inner == null) { continue; }
                foreach (var below in Descendants(inner)) { yield return below; }
            }
        }

        private static JSONNode Find(List<Tuple<string, JSONNode>> seen, string path)
        {
            JSONNode found = null;
            Assert.True(Game.RunUntil(() => { lock (seen) { found = seen.LastOrDefault(r => r.Item1 == path)?.Item2; } return found != null; }, 30), "no " + path);
            return found;
        }

        private static void WaitAndTap(string name)
        {
            Assert.True(Game.RunUntil(() => Game.Names().Contains(name), 30), "no " + name + ":\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
            Game.Tap(name);
        }
    }
}
