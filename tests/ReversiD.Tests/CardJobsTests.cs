using System.Linq;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 6 to 9: deck building, the card box, gacha, the shop and its purchases.
    public class CardJobsTests
    {
        /// <summary>Taps the tab bar's button of that tab, as the player does.</summary>
        private static void TapTab(TabContent tab)
        {
            Game.Tap("TAB_" + tab);
        }

        private static void BackHome()
        {
            TapTab(TabContent.PVP_BATTLE);
            Game.RunFor(2);
        }

        // Job 6: the card box tab's deck list shows the first deck with the cost, HP and attack
        // summed from the cards the deck holds.
        [Fact]
        public void DeckListShowsTheDeckSummedFromItsCards()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("deck_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("deck_btn");

            var data = Game.ServerData("/deck/list");
            var deck = data["deck"]["list"][0];
            var cards = data["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
            var inDeck = deck["card_uqid"].Childs.Select(u => cards[u.Value]).ToList();
            var cost = inDeck.Sum(c => c["cost"].AsInt);
            var hp = inDeck.Sum(c => c["hp"].AsInt);
            Assert.True(Game.RunUntil(() => Game.Shows(deck["name"].Value) && Game.Shows(cost + "/" + data["deck"]["deck_cost"].Value), 20), "deck not shown:\n" + Game.Texts);
            Assert.True(Game.Shows(hp.ToString()), Game.Texts);
            BackHome();
        }

        // Job 7: the card box top shows the power-up bonus the server has on now.
        [Fact]
        public void CardBoxTopShowsThePowerUpBonus()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            var bonus = Game.ServerData("/cardbox/bonus")["powerup_bonus"][0]["bonus_desc"].Value;
            Assert.True(Game.RunUntil(() => Game.Shows(bonus), 20), "no bonus shown:\n" + Game.Texts);
            Assert.Contains("possessionCard_btn", Stage.VisibleNames());
            BackHome();
        }

        // Job 8: on the gacha tab, a draw of the gacha chosen from the server's list, as many times as
        // asked, comes back with as many cards, the ones the server drew.
        [Fact]
        public void GachaDrawReturnsTheDrawnCards()
        {
            Game.StartAtHome();
            TapTab(TabContent.GACHA);
            var gold = Game.ServerData("/gacha/list")["gacha"].Childs.First(g => g["type"].Value == "gold");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaTopViewGold") && Game.Shows("x " + gold["price"].Value), 20), "no gacha top view:\n" + Game.Texts);

            MutableGachaListModel list = null;
            var listApi = new GachaListAPI(UserManager.Instance.Session);
            listApi.RegisterCallback((api, model) => list = model, (api, error) => Assert.Fail(error.ToString()));
            listApi.Send();
            Assert.True(Game.RunUntil(() => list != null, 20), "no gacha list");

            var chosen = list[0];
            ImmutableGachaResultModel result = null;
            var draw = new GachaGoldAPI(UserManager.Instance.Session);
            draw.RegisterCallback((api, model) => result = model, (api, error) => Assert.Fail(error.ToString()));
            const int times = 2;
            draw.Send(chosen, times);
            Assert.True(Game.RunUntil(() => result != null, 20), "no gacha result");

            Assert.Equal(chosen.Id, result.Gacha.Id);
            var served = Game.ServerData("/gacha/gold")["card"].Childs.Select(c => c["card_uqid"].Value).ToList();
            var drawn = Enumerable.Range(0, times).Select(i => served[i % served.Count]).ToList();
            Assert.Equal(drawn, result.Cards.Select(c => c.UqId).ToList());
            BackHome();
        }

        // Job 9: the shop tab shows the shop built from the server's shop status.
        [Fact]
        public void ShopTabShowsTheShop()
        {
            Game.StartAtHome();
            TapTab(TabContent.SHOP);
            // The shop's top view: its goods buttons and the star piece header with the box slot price.
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("card_btn") && Stage.VisibleNames().Contains("evoItem_btn"), 20), "no shop top view:\n" + Game.Texts);
            var slot = Game.ServerData("/shop/status")["item"].Childs.First(i => i["item_id"].Value == "addcardboxslot");
            Assert.True(Game.Shows(slot["price"].Value), Game.Texts);
            BackHome();
        }

        // Job 9: a purchase with money goes through the payment stand-in, which answers unpaid: the
        // purchase is refused and nothing is synced with the game server.
        [Fact]
        public void PaidPurchaseStaysRefused()
        {
            Game.StartAtHome();
            var product = new ImmutablePurchaseProductModel(1, "星之碎片x10", "", 120, "", 0);
            bool paid = false;
            string refused = null;
            PurchaseHelper.Purchase(product, sync => paid = true, message => refused = message, error => refused = error.ToString(), error => refused = error.ToString());
            Assert.True(Game.RunUntil(() => paid || refused != null, 10), "no answer from the store");
            Assert.False(paid);
            Assert.False(string.IsNullOrEmpty(refused));
        }
    }
}
