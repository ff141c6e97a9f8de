using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Models;
using pumpkin.display;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// Job 3, the player's side: home -> VS CPU (/battle/vscpu) -> quest (/battle/quest) -> the area
    /// -> its first stage -> the deck select (/deck/list) -> the helper select (/battle/helper) -> a
    /// helper -> /battle/deck, the Battle scene, /battle/enemydeck, /battle/start: the battle starts
    /// with the cards of the deck the screen showed and the helper chosen. The battle itself, played
    /// to its result, is BattleTests'; this test leaves it as the battle's end does and goes home.
    /// </summary>
    public class QuestTests
    {
        [Fact]
        public void QuestBattleStartsWithTheChosenDeckAndHelper()
        {
            Game.StartAtHome();
            // Popups left by login (login bonus, notices) are closed as a person would.
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.Tap("VSCPUButton");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("quest_btn"), 20), "no quest button on the VS CPU screen:\n" + Game.Texts);

                Game.Tap("quest_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("QuestCell"), 20), "no quest list:\n" + Game.Texts);

                var stage = Game.ServerData("/battle/quest")["area"][0]["stage"][0];
                Game.Tap("QuestCell");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("QuestStageCell") && Game.Shows(stage["stage_name"].Value), 20), "no stage list:\n" + Game.Texts);

                // The deck the select screen shows, and its cost summed from its cards in the box.
                Game.Tap("QuestStageCell");
                var decks = Game.Ask("/deck/list")["data"]["deck"];
                var box = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("DeckSelectButton"), 20), "no usable deck to select:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                var deck = decks["list"].Childs.First(d => Game.Shows(d["name"].Value));
                var uqids = deck["card_uqid"].Childs.Select(u => u.Value).ToList();
                Assert.True(Game.Shows(uqids.Sum(u => box[u]["cost"].AsInt) + "/" + decks["deck_cost"].Value), Game.Texts);

                // The first helper of the first tab (god).
                Game.Tap("DeckSelectButton");
                var helper = Game.ServerData("/battle/helper")["helper_list"]["god"][0];
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_mc") && Game.Shows(helper["user_name"].Value), 20), "no helper list:\n" + Game.Texts);
                Game.Tap("btn_mc");

                // The Battle scene, started by the server (/battle/start's number) with that deck and helper.
                var battleNo = Game.ServerData("/battle/start")["battle_no"].Value;
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestEntry.BattleNo == battleNo, 30), "the battle did not start:\n" + Game.Texts);
                Assert.Equal(uqids.OrderBy(u => u), QuestEntry.PlayersDeck.AllCards.Select(c => c.UqId).OrderBy(u => u));
                Assert.Equal(deck["leader_card_uqid"].Value, QuestEntry.PlayersDeck.Leader.UqId);
                Assert.Equal(helper["user_name"].Value, BattleEnvironment.Instance.PvEHelper.Name);
                Assert.Equal(helper["helper_card"]["card_id"].Value, BattleEnvironment.Instance.HelperCard.Id);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Leaves the battle as its end does (without a snapshot left to resume), then the home tab.
        /// </summary>
        private static void GoHome()
        {
            if (SceneManager.GetSceneByName("BattleMain").IsValid())
            {
                BattleSnapShoot.DeleteQuestSnapShoot();
                ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            }
            Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
            Stage.Tap("TAB_PVP_BATTLE");
            Game.RunFor(0.5);
        }
    }
}
