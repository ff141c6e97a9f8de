using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests
{
    // What the server keeps of a user (jobs 6, 8, 9): currencies spent and refused, decks, and all of it across a restart.
    public class ServerStateTests
    {
        private static long EventCoins(string url = null)
        {
            return Game.Ask("/eventcoinshop/goodslist", null, url)["data"]["event_coin"].AsInt;
        }

        private static List<T> Shown<T>(DisplayObjectContainer container) where T : DisplayObject
        {
            var found = new List<T>();
            for (int i = 0; container.visible && i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                if (!child.visible) { continue; }
                if (child is T) { found.Add((T)child); }
                if (child is DisplayObjectContainer) { found.AddRange(Shown<T>((DisplayObjectContainer)child)); }
            }
            return found;
        }

        private static List<T> Shown<T>() where T : DisplayObject
        {
            return Stage.all.SelectMany(s => Shown<T>(s)).ToList();
        }

        // Job 9: the event coin shop from the shop tab lists its goods; the player buys the three its coins
        // pay for (one of them limited, its count going down) and the dear one is refused for too few
        // coins; the server takes each price from the coins it keeps.
        [Fact]
        public void EventCoinShopSellsWhatTheCoinsPayAndRefusesTheDearOne()
        {
            Game.StartAtHome();
            try
            {
                Game.Tap("TAB_" + TabContent.SHOP);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("banner_plate"), 20), "no event coin banner:\n" + Game.Texts);
                long coins = EventCoins();
                Game.Tap("banner_plate");
                var goods = Game.ServerData("eventcoinshop/goodslist")["goods"].Childs.ToList();
                Assert.True(Game.RunUntil(() => goods.All(g => Game.Shows(g["name"].Value)) && Shown<ShopItemCell>().Count == goods.Count, 20), "no event coin shop:\n" + Game.Texts);
                foreach (var good in goods.OrderBy(g => g["price"].AsInt))
                {
                    var cell = Shown<ShopItemCell>().First(c => c.Index == goods.IndexOf(good));
                    Stage.Tap(Shown<DisplayObject>(cell).First(o => o.name == "purchase_btn"));
                    Game.RunFor(0.5);
                    if (good["price"].AsInt > coins)
                    {
                        Assert.True(Game.RunUntil(() => Game.Shows("不足的緣故無法交換。"), 10), "the dear one not refused:\n" + Game.Texts);
                        Game.Tap("關閉");
                        continue;
                    }
                    Assert.True(Game.RunUntil(() => Game.Shows("交換") && Game.Shows(good["name"].Value), 10), "no exchange confirmation:\n" + Game.Texts);
                    Game.Tap("交換");
                    coins -= good["price"].AsInt;
                    Assert.True(Game.RunUntil(() => Game.Shows("關閉") && EventCoins() == coins, 20), "not bought (coins " + EventCoins() + ", expected " + coins + "):\n" + Game.Texts);
                    Game.Tap("關閉");
                }
                // The limited good has one fewer left; the unlimited ones stay so.
                var listed = Game.Ask("/eventcoinshop/goodslist")["data"]["goods"].Childs.ToList();
                var limited = goods.First(g => g["remain_count"].AsInt > 0);
                Assert.Equal(limited["remain_count"].AsInt - 1, listed.First(g => g["goods_id"].Value == limited["goods_id"].Value)["remain_count"].AsInt);
                Assert.True(Game.Shows(coins.ToString()), "coins left not shown:\n" + Game.Texts);
            }
            finally
            {
                Game.Tap("TAB_" + TabContent.PVP_BATTLE);
                Game.RunFor(2);
            }
        }

        // A draw the user's event coins can't pay: the server answers the status the game tells
        // ("errors.gacha.shorteventcoin") and the coins stay.
        [Fact]
        public void DrawTheCoinsCantPayIsRefused()
        {
            Game.StartAtHome();
            long coins = EventCoins();
            var gacha = new ImmutableGachaModel(Game.ServerData("gacha/list")["gacha"].Childs.First(g => g["type"].Value == "eventcoin"));
            APIError refused = null;
            bool drawn = false;
            var api = new GachaEventCoinAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => drawn = true, (sender, error) => refused = error);
            api.Send(gacha, (int)(coins / gacha.Price) + 1);
            Assert.True(Game.RunUntil(() => drawn || refused != null, 10), "no answer");
            Assert.NotNull(refused);
            Assert.Equal(APIStatus.ERRORS_GACHA_SHORTEVENTCOIN, refused.Status);
            Assert.Equal(coins, EventCoins());
        }

        // A restart: a new server on the same state folder finds the user as left: the name, gold and
        // coins, a deck renamed through the game's deck API, and a stored deck with its cards' totals.
        [Fact]
        public void RestartFindsTheUserAsLeft()
        {
            Game.StartAtHome();
            bool renamed = false;
            var api = new ChangeDeckNameAPI(UserManager.Instance.Session);
            api.RegisterCallback(sender => renamed = true, null);
            var name = Game.Ask("/deck/list")["data"]["deck"]["list"].Childs.First(d => d["deck_no"].AsInt == 2)["name"].Value;
            api.Send(DeckType.NORMAL, 2, "保留編組");
            Assert.True(Game.RunUntil(() => renamed, 10), "deck not renamed");
            var save = new JSONClass();
            save["deck_no"] = "2";
            save["name"] = "保留編組";
            string saved = Game.Ask("/stockdeck/save", save)["data"]["deck_id"].Value;

            using (var again = GameServer.Server.Start(0, Game.DataDir, Game.StateDir))
            {
                foreach (var path in new[] { "/member/getuserdata", "/deck/list", "/stockdeck/list", "/eventcoinshop/goodslist" })
                {
                    Assert.Equal(Without(Game.Ask(path)["data"]), Without(Game.Ask(path, null, again.Url)["data"]));
                }
                var decks = Game.Ask("/deck/list", null, again.Url)["data"];
                var deck = decks["deck"]["list"].Childs.First(d => d["deck_no"].AsInt == 2);
                Assert.Equal("保留編組", deck["name"].Value);
                var stored = Game.Ask("/stockdeck/list", null, again.Url)["data"]["stock_deck_list"].Childs.First(d => d["deck_id"].Value == saved);
                var cards = decks["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
                Assert.Equal(deck["card_uqid"].Childs.Sum(u => cards[u.Value]["hp"].AsInt), stored["total_hp"].AsInt);
                var load = new JSONClass();
                load["deck_no"] = "3";
                load["deck_id"] = saved;
                var loaded = Game.Ask("/stockdeck/load", load, again.Url)["data"];
                Assert.Equal("保留編組", loaded["name"].Value);
                Assert.Equal(deck["card_uqid"].ToString(), loaded["card_uqid"].ToString());
            }
            // The deck's own name back, which the quick match test picks it by.
            renamed = false;
            api.Send(DeckType.NORMAL, 2, name);
            Assert.True(Game.RunUntil(() => renamed, 10), "deck not renamed back");
        }

        // Favourites (/cardbox/setfavorite) and a helper (/cardbox/sethelper), as the game sends them, are the user's
        // data (member/getuserdata) after a restart.
        [Fact]
        public void FavouritesAndHelpersAreKeptAcrossARestart()
        {
            Game.StartAtHome();
            var box = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.Select(c => new ImmutableCardModel(c)).ToList();
            var favourites = UserManager.Instance.User.Favorite.ToList();
            var helper = box.First(c => c.Tribe == Tribe.DRAGON);
            int done = 0;
            var favourite = new CardBoxSetFavoriteAPI(UserManager.Instance.Session);
            favourite.RegisterCallback(sender => done++, null);
            favourite.Send(favourites.Concat(box.Where(c => !favourites.Any(f => f.UqId == c.UqId)).Take(1)).ToList());
            var helperApi = new CardBoxSetHelperAPI(UserManager.Instance.Session);
            helperApi.RegisterCallback(sender => done++, null);
            helperApi.Send(Tribe.DRAGON, helper.UqId);
            Assert.True(Game.RunUntil(() => done == 2, 10), "not set");
            using (var again = GameServer.Server.Start(0, Game.DataDir, Game.StateDir))
            {
                var user = Game.Ask("/member/getuserdata", null, again.Url)["data"];
                Assert.Equal(favourites.Count + 1, user["favorite"].Count);
                Assert.Equal(helper.UqId, user["helper"]["dragon"]["card_uqid"].Value);
            }
            // The favourites as they were, for the other tests.
            var back = new CardBoxSetFavoriteAPI(UserManager.Instance.Session);
            back.RegisterCallback(sender => done++, null);
            back.Send(favourites);
            Assert.True(Game.RunUntil(() => done == 3, 10), "favourites not set back");
        }

        /// <summary>A reply's data without the fields that tell the time.</summary>
        private static string Without(JSONNode data)
        {
            data.Remove("time");
            data.Remove("save_time");
            return data.ToString();
        }
    }
}
