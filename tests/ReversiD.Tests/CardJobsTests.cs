using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using SimpleJSON;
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

        /// <summary>Home -> card box tab -> the deck list.</summary>
        private static void OpenDeckList()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("deck_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("deck_btn");
        }

        /// <summary>The deck list's menu of deck 01.</summary>
        private static void OpenDeckMenu()
        {
            OpenDeckList();
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("menu_btn"), 20), "no deck list:\n" + Game.Texts);
            Game.Tap("menu_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("編組名稱編輯"), 10), "no deck menu:\n" + Game.Texts);
        }

        private static void BackHome()
        {
            TapTab(TabContent.PVP_BATTLE);
            Game.RunFor(2);
        }

        /// <summary>The card thumbnails now on the screen.</summary>
        private static List<CardThumbnail> Thumbnails()
        {
            return Shown<CardThumbnail>().Where(t => t.Card != null).ToList();
        }

        /// <summary>The visible display objects of that class now on the screen.</summary>
        private static List<T> Shown<T>() where T : DisplayObject
        {
            var found = new List<T>();
            foreach (var stage in Stage.all) { Collect(stage, found); }
            return found;
        }

        private static void Collect<T>(DisplayObjectContainer container, List<T> found) where T : DisplayObject
        {
            if (!container.visible) { return; }
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                if (!child.visible) { continue; }
                if (child is T) { found.Add((T)child); }
                else if (child is DisplayObjectContainer) { Collect((DisplayObjectContainer)child, found); }
            }
        }

        /// <summary>Taps a card thumbnail as the player does: its part that takes taps.</summary>
        private static void TapCard(CardThumbnail thumb)
        {
            TapObject(Listening(thumb), "card-" + thumb.Card.UqId);
        }

        /// <summary>Taps an object that has no name of its own, through a name given for the tap.</summary>
        private static void TapObject(DisplayObject target, string tapName)
        {
            Assert.NotNull(target);
            var name = target.name;
            target.name = tapName;
            Game.Tap(tapName);
            target.name = name;
        }

        /// <summary>Closes the card detail by a tap on its background, as the player does.</summary>
        private static void CloseCardDetail()
        {
            var view = Shown<CardDetailView>().Last();
            var bg = Enumerable.Range(0, view.Asset.numChildren).Select(i => view.Asset.getChildAt(i))
                .First(c => string.IsNullOrEmpty(c.name) && c.hasEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN));
            TapObject(bg, "card-detail-background");
        }

        /// <summary>The child of that name under the container, at any depth.</summary>
        private static DisplayObject Named(DisplayObjectContainer container, string name)
        {
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                if (child.name == name) { return child; }
                var inner = child is DisplayObjectContainer ? Named((DisplayObjectContainer)child, name) : null;
                if (inner != null) { return inner; }
            }
            return null;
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
            OpenDeckList();

            var data = Game.Ask("/deck/list")["data"];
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
            OpenDeckList();
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("editCards_btn"), 20), "no deck list:\n" + Game.Texts);
            Game.Tap("editCards_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Count(t => t.Checked) > 0, 20), "no deck edit:\n" + Game.Texts);

            var data = Game.Ask("/deck/list")["data"];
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

        // Job 6: in deck 01's edit, the player clears the deck and taps "auto": the deck assist fills the
        // 16 cards from the served card box within the deck's cost, each card's same-card limit kept,
        // and the two weakest cards chosen are not outdone by any pair of the cards left out that the
        // cost allows (AutoDeckHelper's pair step, by PairStrengthComparer).
        [Fact]
        public void AutoDeckFillsTheDeckFromTheCardBoxWithinItsCost()
        {
            OpenDeckList();
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("editCards_btn"), 20), "no deck list:\n" + Game.Texts);
            Game.Tap("editCards_btn");
            // The deck being edited as the deck edit screen keeps it (its working copy), the box's cards as its list holds them: not only those on the screen.
            System.Func<CardBoxView> boxView = () => Shown<CardBoxView>().LastOrDefault(v => v.DelegateCardList != null && v.DelegateCardList.Target is EvdeMex.App.ReversiD.Main.Controllers.DeckEditCardsViewController);
            var editing = typeof(EvdeMex.App.ReversiD.Main.Controllers.DeckAssistableViewController).GetField("mTmpEditingDeck", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            System.Func<List<ImmutableCardModel>> chosen = () => boxView() == null ? new List<ImmutableCardModel>() : ((CardDeckModel)editing.GetValue(boxView().DelegateCardList.Target)).ToList();
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && chosen().Count > 0, 20), "no deck edit:\n" + Game.Texts);
            try
            {
                Game.Tap("clear_btn");
                Assert.True(Game.RunUntil(() => chosen().Count == 0, 5), "deck not cleared");
                Game.Tap("auto_btn");
                Assert.True(Game.RunUntil(() => chosen().Count == CardDeckModel.CAPACITY, 10), "deck not filled:\n" + Game.Texts);

                var data = Game.Ask("/deck/list")["data"]; // the card box as the other tests left it
                int maxCost = data["deck"]["deck_cost"].AsInt;
                var deck = chosen();
                int cost = deck.Sum(c => c.Cost);
                Assert.True(cost <= maxCost, cost + " over " + maxCost);
                Assert.All(deck.GroupBy(c => c.RootCardId), g => Assert.True(g.Count() <= g.First().DeckLimitCount, g.Key));
                var box = data["card_box"]["card"].Childs.Select(c => c["card_uqid"].Value).ToList();
                Assert.All(deck, c => Assert.Contains(c.UqId, box));
                var left = boxView().DelegateCardList().Where(c => !deck.Any(d => d.UqId == c.UqId)).ToList();
                var weak = deck.OrderBy(AutoDeckHelper.GetStrength).Take(2).ToList();
                var rest = deck.Except(weak).ToList();
                for (int i = 0; i < left.Count; i++)
                {
                    for (int j = i + 1; j < left.Count; j++)
                    {
                        var pair = new[] { left[i], left[j] };
                        var after = rest.Concat(pair).ToList();
                        bool fits = cost - weak.Sum(c => c.Cost) + pair.Sum(c => c.Cost) <= maxCost
                            && after.GroupBy(c => c.RootCardId).All(g => g.Count() <= g.First().DeckLimitCount);
                        Assert.False(fits && pair.Sum(AutoDeckHelper.GetStrength) > weak.Sum(AutoDeckHelper.GetStrength), "a stronger pair left out: " + left[i].UqId + ", " + left[j].UqId);
                    }
                }
            }
            finally
            {
                Game.Tap("clear_btn");
                Game.Tap("back_btn");
                Game.RunUntil(() => { var b = Stage.VisibleNames().FirstOrDefault(n => n.StartsWith("AlertButton_")); if (b != null) { Game.Tap(b); } return Stage.VisibleNames().Contains("editCards_btn"); }, 10);
                BackHome();
            }
        }

        // Job 6: the deck menu's rename: the player types a new name for deck 01 and saves it;
        // /deck/changename is sent and the deck list shows the name typed.
        [Fact]
        public void DeckRenameShowsTheTypedName()
        {
            OpenDeckMenu();
            Game.Tap("編組名稱編輯");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc"), 10), "no name input:\n" + Game.Texts);

            // Typing: a tap on the field opens the device keyboard; the player types and closes it.
            const string typed = "火龍速攻";
            Game.Tap("input_mc");
            var input = Shown<InputTextView>().Last();
            var keyboard = (UnityEngine.TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(input);
            Assert.NotNull(keyboard);
            keyboard.text = typed;
            keyboard.active = false;
            Assert.True(Game.RunUntil(() => input.Text == typed, 5), "typed name not in the field");
            Game.Tap("complete_btn");
            Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("input_mc") && Game.Shows(typed), 10), "new name not shown:\n" + Game.Texts);
            BackHome();
        }

        // Job 6: the deck menu's "load from the deck storage": the player picks a stored deck and loads it
        // into deck 01; /stockdeck/load is sent and the deck list shows deck 01 holding the stored
        // deck's cards, its HP summed from them.
        [Fact]
        public void StoredDeckLoadsIntoTheDeck()
        {
            OpenDeckMenu();
            // The player swipes the menu up to its last rows.
            var menu = Shown<ScrollView>().Last();
            for (int step = 1; step <= 6 && !Game.Shows("從編組倉庫讀取"); step++)
            {
                menu.ScrollY = menu.MinScrollY * step / 6;
                Game.RunFor(0.5);
            }
            Assert.True(Game.Shows("從編組倉庫讀取"), "no load row in the deck menu:\n" + Game.Texts);
            Game.Tap("從編組倉庫讀取");

            // The second stored deck: the server answers by the deck_id asked for.
            var stored = Game.ServerData("/stockdeck/list")["stock_deck_list"][1];
            Assert.True(Game.RunUntil(() => Game.Shows(stored["name"].Value), 20), "no deck storage:\n" + Game.Texts);
            Game.Tap(stored["name"].Value);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("load_btn"), 20), "no stored deck detail:\n" + Game.Texts);
            Game.Tap("load_btn");
            // The game asks before the stored deck overwrites deck 01.
            Assert.True(Game.RunUntil(() => Game.Shows("讀取編組") && Game.Shows("是"), 10), "no load confirmation:\n" + Game.Texts);
            Game.Tap("是");

            var cards = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
            var loadFile = SimpleJSON.JSON.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataDir, "stockdeck/load.txt")));
            var loaded = loadFile["by"]["cases"][stored["deck_id"].Value]["card_uqid"].Childs.Select(u => u.Value).ToList();
            var hp = loaded.Sum(u => cards[u]["hp"].AsInt);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("editCards_btn") && Game.Shows(hp.ToString()), 20), "loaded deck not shown (hp " + hp + "):\n" + Game.Texts);
            Assert.Equal(loaded.OrderBy(u => u), Thumbnails().Select(t => t.Card.UqId).Distinct().OrderBy(u => u));
            BackHome();
        }

        // Job 6: the deck menu's "save to the deck storage": the player types a comment and saves deck 01;
        // /stockdeck/save stores it, and the deck storage lists one deck more: deck 01's name with
        // the comment typed, holding deck 01's cards.
        [Fact]
        public void DeckSaveStoresTheDeckWithTheTypedComment()
        {
            OpenDeckMenu();
            try
            {
                var deckName = Game.Ask("/deck/list")["data"]["deck"]["list"][0]["name"].Value;
                int stored = Game.Ask("/stockdeck/list")["data"]["stock_deck_list"].Count;
                var menu = Shown<ScrollView>().Last();
                for (int step = 1; step <= 6 && !Game.Shows("保存到編組倉庫"); step++)
                {
                    menu.ScrollY = menu.MinScrollY * step / 6;
                    Game.RunFor(0.5);
                }
                Game.Tap("保存到編組倉庫");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc") && Game.Shows("保存"), 10), "no comment input:\n" + Game.Texts);

                // Typing: a tap on the field opens the device keyboard; the player types and closes it.
                const string typed = "速攻用";
                Game.Tap("input_mc");
                var input = Shown<InputTextView>().Last();
                var keyboard = (UnityEngine.TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(input);
                keyboard.text = typed;
                keyboard.active = false;
                Assert.True(Game.RunUntil(() => input.Text == typed, 5), "typed comment not in the field");
                Game.Tap("保存");
                Assert.True(Game.RunUntil(() => Game.Shows("已將此編組保存至編組倉庫。"), 10), "not saved:\n" + Game.Texts);
                Game.Tap("關閉");

                // The storage, from the deck menu's load row: one deck more, the one saved with its comment.
                Game.Tap("menu_btn");
                menu = Shown<ScrollView>().Last();
                for (int step = 1; step <= 6 && !Game.Shows("從編組倉庫讀取"); step++)
                {
                    menu.ScrollY = menu.MinScrollY * step / 6;
                    Game.RunFor(0.5);
                }
                Game.Tap("從編組倉庫讀取");
                Assert.True(Game.RunUntil(() => Game.Shows(typed) && Game.Shows((stored + 1) + "/100"), 20), "saved deck not in the storage:\n" + Game.Texts);
                // The new row: the deck's name over the comment typed.
                var texts = Game.Texts.Split('\n').ToList();
                Assert.Equal(deckName, texts[texts.IndexOf(typed) - 1]);
                // Its detail holds the cards of deck 01.
                Game.Tap(typed);
                Assert.True(Game.RunUntil(() => Shown<StockDeckView>().Any(), 20), "no stored deck detail:\n" + Game.Texts);
                Game.RunFor(1);
                var inDetail = new List<CardThumbnail>();
                Collect(Shown<StockDeckView>().Last(), inDetail);
                var deck = Game.Ask("/deck/list")["data"]["deck"]["list"][0]["card_uqid"].Childs.Select(u => u.Value).OrderBy(u => u);
                Assert.Equal(deck, inDetail.Where(t => t.Card != null).Select(t => t.Card.UqId).Distinct().OrderBy(u => u));
            }
            finally
            {
                if (Stage.VisibleNames().Contains("close_btn")) { Game.Tap("close_btn"); Game.RunFor(1); }
                BackHome();
            }
        }

        // Job 7: power-up: the player picks a base card and a reinforce card as material, and runs it;
        // /cardbox/powerup gives the base card the exp its material is worth (the game's own
        // reckoning from the server's power-up check), and the material leaves the card box.
        [Fact]
        public void PowerUpGivesTheChosenCardTheExp()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("powerUp_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("powerUp_btn");
            Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Card.CardType != 1), 20), "no base card box:\n" + Game.Texts);
            var chosen = Thumbnails().Last(t => t.Card.CardType != 1 && t.Card.Tribe != Tribe.UNKNOWN && t.Card.Level < t.Card.MaxLevel);
            var baseCard = chosen.Card;
            TapCard(chosen);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("reinforce_btn"), 20), "no power-up top:\n" + Game.Texts);
            Game.Tap("reinforce_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Any(t => t.Card.CardType == 1), 20), "no material box:\n" + Game.Texts);
            var material = Thumbnails().First(t => t.Card.CardType == 1);
            var materialCard = material.Card;
            TapCard(material);
            Assert.True(Game.RunUntil(() => material.Checked, 5), "material not checked:\n" + Game.Texts);
            Game.Tap("complete_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("exec_btn"), 20), "no power-up button:\n" + Game.Texts);

            var check = new ImmutablePowerUpCheckModel(baseCard.Id, Game.ServerData("/cardbox/powerupcheck"));
            long expAfter = baseCard.EXP + check.CalculateObtainEXPAfter(baseCard, new List<ImmutableCardModel> { materialCard });
            Game.Tap("exec_btn");
            // The result: the card detail of the card after; closing it goes back to the power-up top with that card.
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CardDetailView"), 60), "no power-up result:\n" + Game.Texts);
            Game.RunFor(1);
            CloseCardDetail();
            Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("CardDetailView") && Stage.VisibleNames().Contains("reinforce_btn"), 20), "not back at the power-up top:\n" + Game.Texts);
            var after = Thumbnails().First(t => t.Card.UqId == baseCard.UqId).Card;
            Assert.Equal(expAfter, after.EXP);
            // The level the game reckons from the exp table, and the box's counts those of the cards it holds.
            Assert.Equal(check.CalculateAtainLevelAfter(baseCard, new List<ImmutableCardModel> { materialCard }), after.Level);
            Assert.Equal(Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.Count(c => c["card_type"].AsInt == 1), UserManager.Instance.User.CurrentReinforceCard);
            Game.Tap("reinforce_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn"), 20), "no material box:\n" + Game.Texts);
            Game.RunFor(1);
            Assert.DoesNotContain(materialCard.UqId, Thumbnails().Select(t => t.Card.UqId));
            BackHome();
        }

        // Job 7: evolution: the player picks the card that can evolve and evolves it; /cardbox/evolution
        // turns that card (its uqid) into the evolution card chosen, which the card box then holds.
        [Fact]
        public void EvolutionTurnsTheChosenCardIntoItsEvolution()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("evolution_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("evolution_btn");
            Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Enabled), 20), "no evolution card box:\n" + Game.Texts);
            var chosen = Thumbnails().First(t => t.Enabled);
            var evolution = Game.ServerData("/cardbox/evolutioncheck")["evolution_card"][0];
            var need = evolution["need_item"][0];
            System.Func<int> items = () => Game.Ask("/evoitembox/list")["data"]["evoitem"].Childs.Where(i => i["evoitem_id"].Value == need["evoitem_id"].Value).Sum(i => i["count"].AsInt);
            int had = items();
            string uqid = chosen.Card.UqId;
            int kind = chosen.Card.CardType;
            TapCard(chosen);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("exec_btn"), 20), "no evolution screen:\n" + Game.Texts);
            Game.Tap("exec_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("是"), 10), "no evolution confirmation:\n" + Game.Texts);
            Game.Tap("是");
            // The animation, then the result: the card detail of the card the reply made, the evolution chosen.
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CardDetailView") && Game.Shows(evolution["name"].Value) && !Stage.VisibleNames().Contains("exec_btn"), 60), "no evolution result:\n" + Game.Texts);
            // Kept: the box holds the evolved card under the chosen card's uqid, the items it needed used up.
            var evolved = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.Single(c => c["card_uqid"].Value == uqid);
            Assert.Equal(evolution["card_id"].Value, evolved["card_id"].Value);
            // It keeps its kind and, the card data giving it none, evolves no further.
            Assert.Equal(kind, evolved["card_type"].AsInt);
            Assert.False(new ImmutableCardModel(evolved).ExistEvolutionCard(APIClock.Instance.Now));
            Assert.Equal(had - need["need_count"].AsInt, items());
            Game.RunFor(1);
            CloseCardDetail();
            Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("CardDetailView"), 10), "result detail not closed:\n" + Game.Texts);
            BackHome();
        }

        // Job 7: sale: the player checks two cards that no deck uses and sells them; /cardbox/sale pays
        // their sale prices, the completion alert tells the count and the gold, and the cards leave the box.
        [Fact]
        public void SaleSellsTheChosenCardsForTheirPrices()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sale_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("sale_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Any(t => t.DisableReason == CardDisableReason.OK), 20), "no sale box:\n" + Game.Texts);

            var prices = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value, c => c["sale_price"].AsInt);
            // Cards no deck or stored deck uses, nor the one the evolution test evolves: a sold card leaves the box.
            string used = Game.Ask("/deck/list")["data"]["deck"].ToString() + Game.Ask("/stockdeck/list")["data"].ToString() + System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataDir, "stockdeck/load.txt"));
            var chosen = Thumbnails().Where(t => t.DisableReason == CardDisableReason.OK && !used.Contains("\"" + t.Card.UqId + "\"") && !t.Card.ExistEvolutionCard(APIClock.Instance.Now)).Take(2).ToList();
            Assert.Equal(2, chosen.Count);
            var sold = chosen.Select(t => t.Card.UqId).ToList();
            foreach (var thumb in chosen)
            {
                TapCard(thumb);
                Assert.True(Game.RunUntil(() => thumb.Checked, 5), "card not checked:\n" + Game.Texts);
            }
            Game.Tap("complete_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("販賣"), 10), "no sale confirmation:\n" + Game.Texts);
            Game.Tap("販賣");
            int gold = sold.Sum(u => prices[u]);
            Assert.True(Game.RunUntil(() => Game.Shows("販售完畢"), 20), "no sale result:\n" + Game.Texts);
            Assert.Contains(sold.Count + "名、以合計" , Game.Texts);
            Assert.Contains(gold.ToString(), Game.Texts);
            Game.Tap("關閉");
            Game.RunFor(1);
            Assert.Empty(Thumbnails().Select(t => t.Card.UqId).Intersect(sold));
            BackHome();
        }

        // Job 7: sale: a card of one of the player's decks (no leader) is ticked with the game's warning that the deck
        // uses it (SaleValidator, by the card's IsBusy as /deck/list serves it); 否 leaves it unticked.
        [Fact]
        public void SellingACardOfADeckWarnsThatTheDeckUsesIt()
        {
            Game.StartAtHome();
            TapTab(TabContent.CARD_BOX);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sale_btn"), 20), "no card box top:\n" + Game.Texts);
            Game.Tap("sale_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Any(t => t.DisableReason == CardDisableReason.OK), 20), "no sale box:\n" + Game.Texts);
            var decks = Game.Ask("/deck/list")["data"]["deck"]["list"].Childs.ToList();
            System.Func<string, JSONNode> deckOf = uqid => decks.FirstOrDefault(d => d["card_uqid"].Childs.Any(u => u.Value == uqid));
            var thumb = Thumbnails().First(t => t.DisableReason == CardDisableReason.OK && deckOf(t.Card.UqId) != null);
            TapCard(thumb);
            Assert.True(Game.RunUntil(() => Game.Shows(deckOf(thumb.Card.UqId)["name"].Value + "正在使用中。"), 10), "no warning:\n" + Game.Texts);
            Game.Tap("否");
            Game.RunFor(1);
            Assert.False(thumb.Checked);
            BackHome();
        }

        // Job 7: protect and favourite: the player protects one card in its detail (/cardbox/protect) and
        // picks another as a favourite from the menu (/cardbox/setfavorite); the sale box then refuses
        // both, the first as protected, the second as a favourite.
        [Fact]
        public void ProtectedAndFavouriteCardsAreKeptFromSale()
        {
            Game.StartAtHome();
            var favourites = UserManager.Instance.User.Favorite.ToList();
            string protectedId = null;
            try
            {
                // Two cards the sale box would take now.
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sale_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("sale_btn");
                Assert.True(Game.RunUntil(() => Thumbnails().Count(t => t.DisableReason == CardDisableReason.OK) >= 2, 20), "no sale box:\n" + Game.Texts);
                var chosen = Thumbnails().Where(t => t.DisableReason == CardDisableReason.OK).Select(t => t.Card.UqId).Distinct().Take(2).ToList();
                string toProtect = chosen[0], toFavour = chosen[1];

                // Protect: the card's detail from the possession box, its protect button.
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("possessionCard_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("possessionCard_btn");
                Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Card.UqId == toProtect), 20), "no possession box:\n" + Game.Texts);
                TapCard(Thumbnails().First(t => t.Card.UqId == toProtect));
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("protect_btn"), 20), "no card detail:\n" + Game.Texts);
                Game.RunFor(1);
                Game.Tap("protect_btn");
                protectedId = toProtect;
                Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Card.UqId == toProtect && t.Card.IsProtect), 10), "card not protected");
                CloseCardDetail();

                // Favourite: the menu's favourite selection.
                TapTab(TabContent.MENU);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_Favorite"), 20), "no menu:\n" + Game.Texts);
                Game.Tap("MenuCellLabel_Favorite");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("decision_btn") && Thumbnails().Any(t => t.Card.UqId == toFavour), 20), "no favourite selection:\n" + Game.Texts);
                var favour = Thumbnails().First(t => t.Card.UqId == toFavour);
                TapCard(favour);
                Assert.True(Game.RunUntil(() => favour.Checked, 5), "favourite not checked");
                Game.Tap("decision_btn");
                Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("decision_btn"), 10), "favourites not saved:\n" + Game.Texts);

                // The sale box now refuses both.
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sale_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("sale_btn");
                Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Card.UqId == toFavour), 20), "no sale box:\n" + Game.Texts);
                Game.RunFor(1);
                Assert.Equal(CardDisableReason.PROTECTED, Thumbnails().First(t => t.Card.UqId == toProtect).DisableReason);
                Assert.Equal(CardDisableReason.FAVORITE, Thumbnails().First(t => t.Card.UqId == toFavour).DisableReason);
            }
            finally
            {
                // Leave the box as it was for the tests after this one.
                if (protectedId != null)
                {
                    var unprotect = new CardBoxProtectAPI(UserManager.Instance.Session);
                    bool done = false;
                    unprotect.RegisterCallback((api, uqid, on) => done = true, (api, error) => done = true);
                    unprotect.Send(protectedId, false);
                    Game.RunUntil(() => done, 10);
                }
                UserManager.Instance.ChangeFavorites(favourites);
                if (Stage.VisibleNames().Contains("close_btn")) { Game.Tap("close_btn"); }
                BackHome();
            }
        }

        // Job 7: the helper card: the player picks another card of the god tribe as the helper shown to
        // friends; /cardbox/sethelper is sent and the helper list shows the card chosen.
        [Fact]
        public void HelperCardSetShowsTheChosenCard()
        {
            Game.StartAtHome();
            var before = UserManager.Instance.User.Helper[Tribe.GOD];
            try
            {
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("helper_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("helper_btn");
                // The first row is the god tribe's; its button changes the helper.
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_mc"), 20), "no helper list:\n" + Game.Texts);
                Game.Tap("btn_mc");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn") && Thumbnails().Any(), 20), "no helper card box:\n" + Game.Texts);
                var chosen = Thumbnails().First(t => before == null || t.Card.UqId != before.UqId);
                var card = chosen.Card;
                TapCard(chosen);
                Assert.True(Game.RunUntil(() => chosen.Checked, 5), "card not chosen");
                Game.Tap("complete_btn");
                Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("complete_btn") && Game.Shows(card.Name_JP) && Game.Shows(card.HP.ToString()), 20), "chosen helper not shown:\n" + Game.Texts);
                Assert.Equal(card.UqId, UserManager.Instance.User.Helper[Tribe.GOD].UqId);
            }
            finally
            {
                BackHome();
            }
        }

        // Job 7: sorting the card box: the player picks "HP順" in the possession box's sort menu; the box
        // then shows its cards highest HP first.
        [Fact]
        public void CardBoxSortsByTheChosenOrder()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("possessionCard_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("possessionCard_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sort_btn") && Thumbnails().Count > 1, 20), "no possession box:\n" + Game.Texts);
                ChooseSort("HP順");
                Assert.True(Game.RunUntil(() => Game.Shows("HP順") && !Stage.VisibleNames().Contains("complete_btn"), 10), "sort not chosen:\n" + Game.Texts);
                Game.RunFor(1);
                var hps = Thumbnails().GroupBy(t => t.Index).OrderBy(g => g.Key).Select(g => g.First().Card.HP).ToList();
                Assert.True(hps.Count > 1, "no cards shown");
                Assert.Equal(hps.OrderByDescending(h => h), hps);
            }
            finally
            {
                // Back to the order the other tests start from.
                if (Stage.VisibleNames().Contains("sort_btn") && !Game.Shows("取得順")) { ChooseSort("取得順"); }
                BackHome();
            }
        }

        // Job 7: filtering the card box: the player checks the god tribe in the possession box's filter
        // menu; the box then shows the god cards only, all of them.
        [Fact]
        public void CardBoxFiltersByTheChosenTribe()
        {
            Game.StartAtHome();
            bool filtered = false;
            try
            {
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("possessionCard_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("possessionCard_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("filter_btn") && Thumbnails().Count > 1, 20), "no possession box:\n" + Game.Texts);
                Game.RunFor(1);
                var gods = Thumbnails().Where(t => t.Card.Tribe == Tribe.GOD).Select(t => t.Card.UqId).Distinct().OrderBy(u => u).ToList();
                Game.Tap("filter_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("屬性"), 10), "no filter menu:\n" + Game.Texts);
                Game.Tap("屬性");
                Assert.True(Game.RunUntil(() => Game.Shows("神屬性"), 10), "no tribe filter:\n" + Game.Texts);
                Game.Tap("神屬性");
                Game.Tap("complete_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("屬性") && Stage.VisibleNames().Contains("reset_btn"), 10), "not back at the filter menu:\n" + Game.Texts);
                Game.Tap("complete_btn");
                filtered = true;
                Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("complete_btn"), 10), "filter not closed:\n" + Game.Texts);
                Game.RunFor(1);
                Assert.Equal(gods, Thumbnails().Select(t => t.Card.UqId).Distinct().OrderBy(u => u));
            }
            finally
            {
                // Back to the whole box for the tests after this one.
                if (filtered && Stage.VisibleNames().Contains("filter_btn"))
                {
                    Game.Tap("filter_btn");
                    if (Game.RunUntil(() => Stage.VisibleNames().Contains("reset_btn"), 10)) { Game.Tap("reset_btn"); Game.Tap("complete_btn"); }
                }
                BackHome();
            }
        }

        /// <summary>The box header's sort menu: the player swipes its rows to the sort and picks it.</summary>
        private static void ChooseSort(string label)
        {
            Game.Tap("sort_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn"), 10), "no sort menu:\n" + Game.Texts);
            var menu = Shown<ScrollView>().Last();
            for (int step = 0; step <= 10 && !Game.Shows(label); step++)
            {
                menu.ScrollY = menu.MinScrollY * step / 10;
                Game.RunFor(0.3);
            }
            Game.Tap(label);
            Game.Tap("complete_btn");
        }

        // Job 7: the evolution-item box: the player sells one of an item; /evoitembox/sale pays its sale
        // price, and the completion tells the item and the gold.
        [Fact]
        public void EvoItemSaleGivesTheItemsPrice()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("evolutionBox_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("evolutionBox_btn");
                var items = Game.ServerData("/evoitembox/list")["evoitem"].Childs.ToList();
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("sale_btn") && items.All(i => Game.Shows(i["evoitem_name"].Value)), 20), "no evolution items:\n" + Game.Texts);
                long goldBefore = Game.Ask("/member/getuserdata")["data"]["gold"].AsInt;
                Game.Tap("sale_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("販賣") && Game.Shows("進化道具販售"), 10), "no sale dialog:\n" + Game.Texts);
                Game.Tap("販賣");
                System.Func<JSONNode, string> done = i => i["evoitem_name"].Value + "1個、以合計" + i["sale_price"].Value + "金幣賣出了。";
                Assert.True(Game.RunUntil(() => items.Any(i => Game.Shows(done(i))), 20), "no sale result:\n" + Game.Texts);
                var sold = items.First(i => Game.Shows(done(i)));
                // The server added that price to the gold it holds.
                Assert.True(Game.RunUntil(() => UserManager.Instance.User.Gold == goldBefore + sold["sale_price"].AsInt, 5), "gold " + UserManager.Instance.User.Gold + ", expected " + (goldBefore + sold["sale_price"].AsInt));
                Game.Tap("關閉");
            }
            finally
            {
                BackHome();
            }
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

        // Job 8: on the gacha tab, the player draws the gold gacha once and confirms; /gacha/gold is sent,
        // the capsule machine plays, and the result shows the detail of the card the server drew.
        [Fact]
        public void GachaDrawShowsTheDrawnCard()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.GACHA);
                var gold = Game.ServerData("/gacha/list")["gacha"].Childs.First(g => g["type"].Value == "gold");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaTopViewGold") && Game.Shows("x " + gold["price"].Value), 20), "no gacha top view:\n" + Game.Texts);
                // The gold gacha's own one-draw button (every gacha plate has one of that name).
                var plate = Shown<GoldGachaPlateView>().Last();
                System.Func<int> today = () => Game.Ask("/gacha/list")["data"]["gacha"].Childs.First(g => g["gacha_id"].Value == gold["gacha_id"].Value)["today_times"].AsInt;
                int drawnToday = today();
                TapObject(Named(plate, "exec_1_btn"), "gold-exec_1_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("確定使用" + gold["price"].Value + "金幣") && Game.Shows("是"), 10), "no draw confirmation:\n" + Game.Texts);
                Game.Tap("是");

                // One draw: the server gives the first card of its list.
                var drawn = Game.ServerData("/gacha/gold")["card"][0];
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CardDetailView") && Game.Shows(drawn["name"].Value) && Game.Shows("No." + drawn["card_reference_no"].Value), 90), "no drawn card's detail:\n" + Game.Texts);
                Assert.Contains("轉蛋 結果", Game.Texts);
                // The day's draws counted for the daily limit.
                Assert.Equal(drawnToday + 1, today());
                Game.RunFor(1);
                CloseCardDetail();
                Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("CardDetailView") && Stage.VisibleNames().Contains("exec_1_btn"), 20), "not back at the gacha top:\n" + Game.Texts);
            }
            finally
            {
                BackHome();
            }
        }

        // Job 8: the premium gacha's plate shows, while logins have left it free 10-draws (gacha/list's
        // login_eleven_free_count), the balloon over its 10-draw button with how many are left.
        [Fact]
        public void PremiumGachaShowsTheLoginFreeDrawsLeftInItsBalloon()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.GACHA);
                var premium = Game.ServerData("/gacha/list")["gacha"].Childs.First(g => g["type"].Value == "premium");
                Assert.True(premium["login_eleven_free_count"].AsInt > 0);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaTopViewPremium") && Shown<FreeRestBalloon>().Count == 1, 20), "no free-draw balloon:\n" + string.Join(", ", Stage.VisibleNames()));
                var balloon = Shown<FreeRestBalloon>()[0];
                Assert.NotNull(balloon.parent);
                Assert.Contains(Shown<PremiumGachaPlateView>(), p => Named(p, "exec_10_btn") != null && Named(p, "exec_10_btn").parent == balloon.parent);
                var numbers = new List<BitmapFontDisplay>();
                Collect(balloon, numbers);
                Assert.Contains(numbers, n => n.Num == premium["login_eleven_free_count"].AsInt);
            }
            finally
            {
                BackHome();
            }
        }

        // Job 8: the gacha top's law button, below its plates, opens the law page.
        [Fact]
        public void GachaTopsLawButtonOpensTheLawPage()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.GACHA);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaTopViewGold"), 20), "no gacha top view:\n" + Game.Texts);
                Assert.Contains("GachaTopViewLawButton", Stage.VisibleNames());
                Game.Tap("GachaTopViewLawButton");
                Assert.True(Game.RunUntil(() => WebViewObject.Shown != null && Stage.VisibleNames().Contains("WebViewFooter"), 15), string.Join(", ", Stage.VisibleNames()));
                WebViewObject.Shown.CallFromPage("hideIndicator"); // the page's "loaded", which ends the screen's lock
                Assert.True(Game.RunUntil(() => { if (!Stage.VisibleNames().Contains("WebViewFooter")) { return true; } Stage.Tap("close_btn"); Game.RunFor(1); return false; }, 15), "the law page stays");
            }
            finally
            {
                BackHome();
            }
        }

        // Job 8: a premium draw (a login-free 10-draw, on a new device: another user, whose free draws and box no other test
        // counts) shows the bingo board with a cell not yet got, got; its reward (with a line's bingo reward) is added to the
        // kept gold, and the board is kept: the gacha top's bingo banner shows it, as a restarted server does.
        [Fact]
        public void PremiumDrawGetsABingoCellKept()
        {
            Game.StartAtHome();
            string uuid = UserManager.Instance.Session.UUID, salt = UserManager.Instance.Session.Salt;
            try
            {
                UnityEngine.PlayerPrefs.DeleteKey(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.UUID_KEY);
                UnityEngine.PlayerPrefs.DeleteKey(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.SALT_KEY);
                LogInAgain(() => Stage.VisibleNames().Contains("TAB_GACHA"));
                Game.ClosePopupsUntil("MissionButton");
                var premium = Game.ServerData("/gacha/list")["gacha"].Childs.First(g => g["type"].Value == "premium" && g["bingo"] != null);
                var bingo = premium["bingo"];
                var ask = new JSONClass();
                ask["gacha_id"] = premium["gacha_id"].Value;
                var board = Game.Ask("/gacha/bingostatus", ask)["data"]["got_layout"];
                var free = Enumerable.Range(0, board.Count).Where(i => board[i].AsInt == 0).ToList();
                long gold = UserManager.Instance.User.Gold;
                TapTab(TabContent.GACHA);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaTopViewPremium"), 20), "no premium gacha:\n" + Game.Texts);
                TapObject(Named((DisplayObjectContainer)Stage.Find("GachaTopViewPremium"), "exec_10_btn"), "premium-exec_10_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("是"), 10), "no draw confirmation:\n" + Game.Texts);
                Game.Tap("是");
                // The board: the cell got this time, its reward told (each cell's amount is its own); a line completed tells the bingo's reward too.
                var got = new List<int>();
                bool bingoReward = false;
                Assert.True(Game.RunUntil(() => {
                    got.AddRange(free.Where(i => !got.Contains(i) && Game.Shows("BINGO格獎勵\n" + bingo["sheet_layout"][i]["amount"].AsInt + "金幣")));
                    bingoReward |= Game.Shows("BINGO獎勵");
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Game.Tap("AlertButton_LIGHT_BROWN_2"); }
                    return Stage.VisibleNames().Contains("BtnClose");
                }, 120), "no bingo board:\n" + Game.Texts);
                Assert.Single(got);
                gold += bingo["sheet_layout"][got[0]]["amount"].AsInt + (bingoReward ? bingo["bingo_reward"]["amount"].AsInt : 0);
                Assert.Equal(gold, UserManager.Instance.User.Gold);
                Assert.Equal(gold, Game.Ask("/member/getuserdata")["data"]["gold"].AsInt);
                Game.Tap("BtnClose");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("close_btn"), 20), "no draw result:\n" + Game.Texts);
                Game.Tap("close_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GachaBingoBanner"), 20), "no bingo banner:\n" + Game.Texts);
                Game.Tap("GachaBingoBanner");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("BtnClose"), 20), "no bingo board:\n" + Game.Texts);
                Assert.DoesNotContain("Reward_" + got[0], Stage.VisibleNames());
                Assert.Equal(free.Count - 1, free.Count(i => Stage.VisibleNames().Contains("Reward_" + i)));
                using (var again = GameServer.Server.Start(0, Game.DataDir, Game.StateDir))
                {
                    Assert.Equal(1, Game.Ask("/gacha/bingostatus", ask, again.Url)["data"]["got_layout"][got[0]].AsInt);
                }
                Game.Tap("BtnClose");
            }
            finally
            {
                UnityEngine.PlayerPrefs.SetString(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.UUID_KEY, uuid);
                UnityEngine.PlayerPrefs.SetString(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.SALT_KEY, salt);
                UnityEngine.PlayerPrefs.Save();
                LogInAgain(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"));
                Game.ClosePopupsUntil("MissionButton");
            }
        }

        // Job 15: a new player's first deck (the tribe test's end, /member/firstplaylog) is in the card box's character
        // tab, and the power-up's reinforce list (its materials) offers none of it.
        [Fact]
        public void ANewPlayersFirstDeckIsOfCharactersNotMaterials()
        {
            Game.StartAtHome();
            string uuid = UserManager.Instance.Session.UUID, salt = UserManager.Instance.Session.Salt;
            try
            {
                System.Environment.SetEnvironmentVariable("REVERSID_NEW_PLAYER", "1");
                UnityEngine.PlayerPrefs.DeleteKey(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.UUID_KEY);
                UnityEngine.PlayerPrefs.DeleteKey(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.SALT_KEY);
                LogInAgain(() => Stage.VisibleNames().Contains("IntroView"));
                System.Environment.SetEnvironmentVariable("REVERSID_NEW_PLAYER", null);
                JSONNode deck = null;
                var log = new FirstPlayLogAPI(UserManager.Instance.Session);
                log.RegisterCallback((api, node) => deck = node["card"], (api, error) => { });
                log.SendWithTribeTestEnd(0, 1);
                Assert.True(Game.RunUntil(() => deck != null, 15), "no first deck");
                var firstDeck = deck.Childs.Select(c => c["card_uqid"].Value).ToList();
                bool ended = false;
                log = new FirstPlayLogAPI(UserManager.Instance.Session);
                log.RegisterCallback((api, node) => ended = true, (api, error) => { });
                log.Send(FirstPlayLogId.FIRST_PLAY_END);
                Assert.True(Game.RunUntil(() => ended, 15), "the first play's end not answered");
                LogInAgain(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"));
                Game.ClosePopupsUntil("LiliaNavButton");

                TapTab(TabContent.CARD_BOX);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("possessionCard_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("possessionCard_btn");
                Assert.True(Game.RunUntil(() => firstDeck.All(u => Thumbnails().Any(t => t.Card.UqId == u)), 20), "first deck not in the character tab:\n" + Game.Texts);
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("powerUp_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("powerUp_btn");
                // A new player's power-up opens with Lilia's panel first.
                Assert.True(Game.RunUntil(() => { if (Stage.VisibleNames().Contains("ok_btn")) { Game.Tap("ok_btn"); } return Thumbnails().Any(); }, 20), "no power-up box:\n" + Game.Texts);
                var baseCard = Thumbnails().First();
                string baseId = baseCard.Card.UqId;
                TapCard(baseCard);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("reinforce_btn"), 20), "no power-up top:\n" + Game.Texts);
                Game.Tap("reinforce_btn");
                Assert.True(Game.RunUntil(() => Thumbnails().Any(t => t.Card.UqId != baseId), 20), "no reinforce list:\n" + Game.Texts);
                Assert.Empty(Thumbnails().Select(t => t.Card.UqId).Where(u => u != baseId).Intersect(firstDeck));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("REVERSID_NEW_PLAYER", null);
                UnityEngine.PlayerPrefs.SetString(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.UUID_KEY, uuid);
                UnityEngine.PlayerPrefs.SetString(EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel.SALT_KEY, salt);
                UnityEngine.PlayerPrefs.Save();
                LogInAgain(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"));
                Game.ClosePopupsUntil("MissionButton");
            }
        }

        /// <summary>Back to the title and logged in again, as a restart would.</summary>
        private static void LogInAgain(System.Func<bool> arrived)
        {
            UserManager.Instance.InitWithSession(new EvdeMex.App.ReversiD.Common.Models.ImmutableSessionModel());
            EvdeMex.App.ReversiD.ApplicationMain.Instance.StartCoroutine(EvdeMex.App.ReversiD.ApplicationMain.Instance.Restart(TabContent.UNKNOWN, false));
            Assert.True(Game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName(EvdeMex.App.ReversiD.ApplicationMain.TITLE_SCENE).IsValid() && Stage.VisibleNames().Contains("start_btn"), 30), "no title screen");
            Game.Tap("start_btn");
            Assert.True(Game.RunUntil(arrived, 60), "not arrived: " + string.Join(", ", Stage.VisibleNames()) + "\n" + Game.Texts);
        }

        // Job 9: the shop's card box expansion asks for its price (vc/itemlist's) first; confirmed, /vc/addcardboxslot
        // takes it from the player's VC and the box's limit rises by the step, kept: the user data read again gives it.
        [Fact]
        public void CardBoxExpansionAsksItsPriceAndRaisesTheKeptLimit()
        {
            Game.StartAtHome();
            int price = Game.ServerData("/vc/itemlist")["item"].Childs.First(i => i["item_id"].Value == "addcardboxslot")["price"].AsInt;
            int vc = UserManager.Instance.User.VC, slots = UserManager.Instance.User.MaxBoxSlot + ImmutableVCItemModel.ADD_MAX_BOX_SLOT;
            TapTab(TabContent.SHOP);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("maxBoxSlot_btn"), 20), "no shop top view:\n" + Game.Texts);
            Game.Tap("maxBoxSlot_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("確定使用" + price + "個星石"), 10), "no confirmation:\n" + Game.Texts);
            Game.Tap("是");
            Assert.True(Game.RunUntil(() => Game.Shows("棋子的持有上限增為" + slots + "。"), 15), "no expansion:\n" + Game.Texts);
            Assert.Equal(vc - price, UserManager.Instance.User.VC);
            Game.Tap("關閉");
            bool answered = false;
            UserManager.Instance.RetrieveUserData(error => answered = true, true);
            Assert.True(Game.RunUntil(() => answered, 15), "no user data");
            Assert.Equal(slots, UserManager.Instance.User.MaxBoxSlot);
            BackHome();
        }

        // Job 9: the box expansion's price confirmation (a LawAlert) shows its legal-notice button beside 是 and 否.
        [Fact]
        public void CardBoxExpansionsConfirmationShowsItsLawButton()
        {
            Game.StartAtHome();
            TapTab(TabContent.SHOP);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("maxBoxSlot_btn"), 20), "no shop top view:\n" + Game.Texts);
            Game.Tap("maxBoxSlot_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("確定使用"), 10), "no confirmation:\n" + Game.Texts);
            bool shown = Stage.VisibleNames().Contains("LawButton");
            Game.Tap("否");
            Assert.True(shown, "no law button: " + string.Join(", ", Stage.VisibleNames()));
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

        // Job 9: the battle-coin card shop: the player exchanges coins for a card; /battlecoinshop/buycard
        // takes that card's price from the player's battle coins and the completion names the card.
        [Fact]
        public void BattleCoinShopBuysTheChosenCardForItsPrice()
        {
            Game.StartAtHome();
            TapTab(TabContent.SHOP);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("card_btn"), 20), "no shop top view:\n" + Game.Texts);
            Game.Tap("card_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("purchase_btn"), 20), "no card shop:\n" + Game.Texts);
            long coinsBefore = UserManager.Instance.User.BattleCoin;
            Game.Tap("purchase_btn");
            var goods = Game.ServerData("/battlecoinshop/cardlist")["card"].Childs.ToList();
            Assert.True(Game.RunUntil(() => Game.Shows("交換") && goods.Any(g => Game.Shows(g["name"].Value)), 10), "no exchange confirmation:\n" + Game.Texts);
            Game.Tap("交換");
            // The completion tells the card exchanged and the price the shop lists for it.
            System.Func<JSONNode, string> done = g => "以" + g["price"].Value + "對戰幣交換了" + g["name"].Value + "1名。";
            Assert.True(Game.RunUntil(() => goods.Any(g => Game.Shows(done(g))), 20), "no exchange result:\n" + Game.Texts);
            var bought = goods.First(g => Game.Shows(done(g)));
            // The server took that price from the coins it holds.
            long coinsAfter = coinsBefore - bought["price"].AsInt;
            Assert.True(Game.RunUntil(() => UserManager.Instance.User.BattleCoin == coinsAfter, 5), "battle coins " + UserManager.Instance.User.BattleCoin + ", expected " + coinsAfter);
            Game.RunFor(1);
            if (Game.Shows("關閉")) { Game.Tap("關閉"); }
            BackHome();
        }

        // Job 9: the evolution-item shop: the player exchanges reverse coins for two of an item, typing
        // the count; /reversecoinshop/buyevoitem takes twice the item's price, and the completion tells
        // the item, the count and the total.
        [Fact]
        public void EvoItemShopExchangesTheCountTyped()
        {
            Game.StartAtHome();
            try
            {
                TapTab(TabContent.SHOP);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("evoItem_btn"), 20), "no shop top view:\n" + Game.Texts);
                Game.Tap("evoItem_btn");
                long coinsBefore = UserManager.Instance.User.ReverseCoin;
                var goods = Game.ServerData("/reversecoinshop/evoitemlist")["evoitem"].Childs.ToList();
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("purchase_btn") && goods.All(g => Game.Shows(g["evoitem_name"].Value)), 20), "no evolution items:\n" + Game.Texts);
                Game.Tap("purchase_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("交換") && Stage.VisibleNames().Contains("input_mc"), 10), "no exchange dialog:\n" + Game.Texts);

                // The count, typed on the device keyboard.
                Game.Tap("input_mc");
                var input = Shown<InputTextView>().Last();
                var keyboard = (UnityEngine.TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(input);
                keyboard.text = "2";
                keyboard.active = false;
                Assert.True(Game.RunUntil(() => input.Text == "2", 5), "count not typed");
                Game.Tap("交換");

                System.Func<JSONNode, string> done = g => "以合計" + (g["price"].AsInt * 2) + "逆転幣交換了" + g["evoitem_name"].Value + "2個。";
                Assert.True(Game.RunUntil(() => goods.Any(g => Game.Shows(done(g))), 20), "no exchange result:\n" + Game.Texts);
                var bought = goods.First(g => Game.Shows(done(g)));
                long coinsAfter = coinsBefore - bought["price"].AsInt * 2;
                Assert.True(Game.RunUntil(() => UserManager.Instance.User.ReverseCoin == coinsAfter, 5), "reverse coins " + UserManager.Instance.User.ReverseCoin + ", expected " + coinsAfter);
                Game.Tap("關閉");
            }
            finally
            {
                BackHome();
            }
        }
    }
}
