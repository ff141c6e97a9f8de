using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using SimpleJSON;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// Job 3's stamina, kept by the server: a quest's stage with more stamina than is left (a start of it
    /// refused, /battle/start) gets the game's offer of the recovery item on its tap; used, /vc/recovery
    /// fills the stamina for its price (vc/itemlist's) in VC and the deck select follows. The quest
    /// started then takes the stage's cost, which the home's header shows.
    /// </summary>
    public class StaminaTests
    {
        [Fact]
        public void AStageWithTooLittleStaminaOffersTheRecoveryAndItsStartTakesItsCost()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            var stage = Game.ServerData("/battle/quest")["area"][0]["stage"][0];
            int cost = stage["stamina"].AsInt, max = UserManager.Instance.User.MaxStamina;
            int price = Game.ServerData("/vc/itemlist")["item"].Childs.First(i => i["item_id"].Value == "recovery")["price"].AsInt;
            var start = new JSONClass { { "stage_id", stage["stage_id"].Value } };
            try
            {
                // Full first, by the recovery item as a player would (the next point then a whole recovery_speed after a start).
                bool used = UserManager.Instance.User.IsMaxStamina;
                if (!used) { UserManager.Instance.UseVCItem(VCItemId.RECOVERY, (result, error) => used = true); }
                Assert.True(Game.RunUntil(() => used, 15), "no recovery");
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("QuestStageCell") && Game.Shows(stage["stage_name"].Value), 20), "no stage list:\n" + Game.Texts);

                // Spent by starts (as on another device) to less than the stage's cost: a further start is refused.
                string status = "0";
                for (int i = 0; i <= max && status == "0"; i++) { status = Game.Ask("/battle/start", start)["status"].Value; }
                Assert.Equal("errors.battlestart.shortstamina", status);
                bool read = false;
                UserManager.Instance.RetrieveUserData(error => read = true, true);
                Assert.True(Game.RunUntil(() => read, 15), "no user data");
                Assert.True(UserManager.Instance.User.CurrentStamina < cost, "stamina left: " + UserManager.Instance.User.CurrentStamina);

                int vc = UserManager.Instance.User.VC;
                Game.Tap(stage["stage_name"].Value);
                Assert.True(Game.RunUntil(() => Game.Shows("進行對戰所需的體力不足。是否使用" + price + "星石來回復最大體力量？"), 15), "no recovery offer:\n" + Game.Texts);
                Game.Tap("是");
                Assert.True(Game.RunUntil(() => Game.Shows("體力回復了。"), 15), "no recovery:\n" + Game.Texts);
                Assert.Equal(max, UserManager.Instance.User.CurrentStamina);
                Assert.Equal(vc - price, UserManager.Instance.User.VC);
                var user = Game.Ask("/member/getuserdata")["data"];
                Assert.Equal(new[] { max, vc - price }, new[] { user["curr_stamina"].AsInt, user["vc"].AsInt });
                Game.Tap("關閉");

                // The deck select follows; the quest started takes the stage's cost.
                Game.TapThrough("DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && UserManager.Instance.User.CurrentStamina == max - cost, 30), "no stamina taken: " + UserManager.Instance.User.CurrentStamina);
            }
            finally
            {
                Game.LeaveBattle();
            }
            Game.StartAtHome();
            Assert.True(Game.RunUntil(() => Game.Texts.Contains("\n" + (max - cost) + "\n/" + max), 20), "the header's stamina is not " + (max - cost) + ":\n" + Game.Texts);
        }
    }
}
