using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Views;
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

        /// <summary>The card thumbnails now on the screen.</summary>
        private static List<CardThumbnail> Thumbnails()
        {
            var found = new List<CardThumbnail>();
            foreach (var stage in Stage.all) { Collect(stage, found); }
            return found;
        }

        private static void Collect(DisplayObjectContainer container, List<CardThumbnail> found)
        {
            if (!container.visible) { return; }
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i) as DisplayObjectContainer;
                if (child == null) { continue; }
                var thumb = child as CardThumbnail;
                if (thumb != null && thumb.visible && thumb.Card != null) { found.Add(thumb); }
                else { Collect(child, found); }
            }
        }

        /// <summary>Taps a card thumbnail as the player does: its part that takes taps, found by a name given for the tap.</summary>
        private static void TapCard(CardThumbnail thumb)
        {
            var target = Listening(thumb);
            Assert.NotNull(target);
            var name = target.name;
            target.name = "card-" + thumb.Card.UqId;
            Game.Tap(target.name);
            target.name = name;
        }

        private static DisplayObject Listening(DisplayObject d)
        {
            if (d.hasEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN)) { return d; }
            var c = d as DisplayObjectContainer;
            for (int i = 0; c != null && i < c.numChildren; i++)
            {
                var l = Listening(c.getChildAt(i));
                if (l != null) { return l; }
            }
            return null;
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

        // Job 6: in the deck list, "edit cards" on deck 01: the player takes one card out and puts another
        // in, then completes; /deck/setdeck is sent and the deck list shows the deck as saved, its HP,
        // attack and cost summed from the cards now in it.
        [Fact]
        public void DeckEditSavesTheCardsChosen()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("deck_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("deck_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("editCards_btn"), 20), "no deck list:\n" + Game.Texts);
            Game.Tap("editCards_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Count(t => t.Checked) > 0, 20), "no deck edit:\n" + Game.Texts);

            var data = Game.ServerData("/deck/list");
            var cards = data["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
            var deck = data["deck"]["list"][0];
            var inDeck = deck["card_uqid"].Childs.Select(u => u.Value).ToList();
            int maxCost = data["deck"]["deck_cost"].AsInt;

            // Out: a checked card that is not the leader; in: an unchecked card of another HP that keeps the cost.
            var thumbs = Thumbnails();
            var taken = thumbs.First(t => t.Checked && t.Card.UqId != deck["leader_card_uqid"].Value);
            int costLeft = maxCost - inDeck.Sum(u => cards[u]["cost"].AsInt) + taken.Card.Cost;
            var put = thumbs.First(t => !t.Checked && t.Card.HP != taken.Card.HP && t.Card.Cost <= costLeft && t.Card.RootCardId != taken.Card.RootCardId);
            TapCard(taken);
            Assert.True(Game.RunUntil(() => !taken.Checked, 5), "card not taken out");
            TapCard(put);
            Assert.True(Game.RunUntil(() => put.Checked, 5), "card not put in");

            string takenId = taken.Card.UqId, putId = put.Card.UqId;
            inDeck.Remove(takenId);
            inDeck.Add(putId);
            var hp = inDeck.Sum(u => cards[u]["hp"].AsInt);
            var cost = inDeck.Sum(u => cards[u]["cost"].AsInt);
            Game.Tap("complete_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("editCards_btn") && Game.Shows(hp.ToString()) && Game.Shows(cost + "/" + maxCost), 20), "saved deck not shown (hp " + hp + "):\n" + Game.Texts);
            var shown = Thumbnails().Select(t => t.Card.UqId).ToList();
            Assert.Contains(putId, shown);
            Assert.DoesNotContain(takenId, shown);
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
