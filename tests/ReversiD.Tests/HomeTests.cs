using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using SimpleJSON;
using TMPro;
using Xunit;

namespace ReversiD.Tests
{
    // Job 2: the home screen shows the login bonus from /member/loginbonus (the popup with the
    // user's continuous-login count, then the reward given, which the day's first login puts in the gift
    // box); the battle top's menu (BattleTopMenuView)
    // opens the news, the gift box and vs CPU by taps, its gift badge counts the gifts the server
    // keeps waiting, and a banner of /top/info opens what its data names.
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheLoginBonusFromTheServerAndTheNewsModal()
        {
            Game.StartAtHome(false);
            var bonus = Game.ServerData("/member/loginbonus");
            var daily = bonus["daily_login_bonus"];
            var continuous = bonus["continuous_login_bonus"];

            // A fresh device gets the bonus once, on the home screen (a test that left the home
            // before this one ran takes it away: the next check is then tomorrow).
            if (Game.RunUntil(() => Stage.Find("DailyLoginBonusView") != null, 10))
            {
                // A new user's streak of login days is its first: 1 day, the rest of the bonus's period to go.
                var remain = continuous["continuous_login_count"].AsInt + continuous["remain"].AsInt - 1;
                Assert.Contains("\n1\n日\n連續登入中！\n再進行\n" + remain + "\n日\n", Game.Texts);

                // A tap on the popup shows the reward given: the day count and the dist_reward's amount.
                Game.Tap("DailyLoginBonusView");
                var given = daily["reward"][daily["dist_reward"].AsInt];
                var title = "總計" + daily["increase_login_count"].AsInt + "天的獎勵";
                Assert.True(Game.RunUntil(() => Game.Shows(title), 10), "no reward alert:\n" + Game.Texts);
                Assert.True(Game.Shows(given["amount"].AsInt.ToString("N0") + "金幣"), Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => !Game.Shows(title), 10));
            }

            // The menu's news button opens the news modal (a web page from /common/getnews); the menu
            // takes no tap while it is up, and again once it is closed.
            Game.ClosePopupsUntil("NewsButton");
            Assert.True(Game.RunUntil(() => Game.Names().Contains("NewsButton"), 10), "no home view:\n" + Game.Texts);
            Game.Tap("NewsButton");
            Assert.True(Game.RunUntil(() => Stage.Find("close_btn") != null && WebViewObject.Shown != null, 10), "no news modal");
            WebViewObject.Shown.CallFromPage("hideIndicator"); // the page's "loaded", which ends the screen's lock
            Assert.DoesNotContain("VSCPUButton", Game.Names());
            Game.Tap("close_btn");
            Assert.True(Game.RunUntil(() => Stage.Find("close_btn") == null && Game.Names().Contains("NewsButton"), 10), "not back at home");
            Game.RunFor(2);
        }

        [Fact]
        public void MenuGiftBadgeCountsTheWaitingGiftsAndABannerOpensWhatItNames()
        {
            Game.StartAtHome();
            var replies = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> answered = (path, data) => { lock (replies) { replies.Add(Tuple.Create(path, data)); } };
            GameServer.Server.Replied += answered;
            try
            {
                // Vs CPU is pushed over the home (the menu takes no tap under it), and left back home.
                Game.ClosePopupsUntil("VSCPUButton");
                Game.Tap("VSCPUButton");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("back_btn") && !Game.Names().Contains("VSCPUButton"), 15), "no vs CPU screen: " + string.Join(", ", Game.Names()));
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("GiftboxButton"), 15), "not back home: " + string.Join(", ", Game.Names()));

                // The menu's gift badge (from /top/info) counts the gifts the gift box then lists.
                var menu = UnityEngine.Object.FindObjectOfType<BattleTopMenuView>();
                var badgeView = menu.transform.Find("GiftboxButton/Badge");
                var badge = badgeView.gameObject.activeSelf ? int.Parse(badgeView.GetComponentInChildren<TextMeshProUGUI>(true).text) : 0;
                Game.Tap("GiftboxButton");
                Assert.True(Game.RunUntil(() => Reply(replies, "/giftbox/list") != null, 15), "no gift box");
                Assert.Equal(Reply(replies, "/giftbox/list")["gift_box"].Count, badge);
                Assert.True(Game.RunUntil(() => Game.Names().Contains("ModalCloseButtonBackable"), 10));
                Game.Tap("close_btn");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("Item0"), 10), "not back home: " + string.Join(", ", Game.Names()));

                // The banner an item shows opens what its data names: a notice's page, or the gacha.
                var item = UnityEngine.Object.FindObjectsOfType<BattleTopBannerItemView>().First(i => i.name == "Item0");
                var banner = (ITopBanner)typeof(BattleTopBannerItemView).GetField("mBanner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
                Assert.Contains(banner.Type, new[] { TopBannerType.NOTICE, TopBannerType.GACHA });
                // Home shown again (vs CPU, the gift box) set its banners up again: one tap still opens one page.
                Game.Tap("Item0");
                if (banner.TransitionType == TopBannerTransitionType.WEBVIEW)
                {
                    Assert.True(Game.RunUntil(() => Game.Names().Contains("WebViewFooter"), 10), "no banner page: " + string.Join(", ", Game.Names()));
                    Game.RunFor(1);
                    Assert.DoesNotContain("WebViewFooter 2", Game.Names());
                    WebViewObject.Shown.CallFromPage("hideIndicator"); // the page's "loaded", which ends the screen's lock
                    // Closed again until it is gone (the lock may still be ending); the menu's buttons are named under it too.
                    Assert.True(Game.RunUntil(() => { if (!Game.Names().Contains("WebViewFooter")) { return true; } Stage.Tap("close_btn"); Game.RunFor(1); return false; }, 15), "the banner page stays");
                }
                else
                {
                    Assert.True(Game.RunUntil(() => Game.Names().Contains("GachaTopViewPremium"), 15), "no gacha: " + string.Join(", ", Game.Names()));
                    Game.Tap("TAB_PVP_BATTLE");
                }
                Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 15), "not back home: " + string.Join(", ", Game.Names()));
            }
            finally
            {
                GameServer.Server.Replied -= answered;
            }
        }

        // Job 2: the day's first login puts that day's login bonus (its reward of the daily bonus, as the popup
        // tells it) in the gift box; received, it is added to the header's gold; another login that day adds none.
        // The next day comes as a restart then finds it: the user's kept last day of login a day earlier, the
        // device's next check of the bonus due.
        [Fact]
        public void TheDaysFirstLoginPutsItsBonusInTheGiftBoxOnce()
        {
            Game.StartAtHome();
            var replies = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> answered = (path, data) => { lock (replies) { replies.Add(Tuple.Create(path, data)); } };
            GameServer.Server.Replied += answered;
            try
            {
                var days = (Dictionary<string, string>)typeof(GameServer.Server).GetField("mLoginDays", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Server);
                var user = UserManager.Instance.User.UserId.ToString();
                days[user] = EvdeMex.App.ReversiD.Utils.DateTimeUtils.ToJapaneaseDateTime(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).Date.AddDays(-1).ToString("yyyyMMdd") + " " + days[user].Split(' ')[1];
                var before = Game.Ask("/giftbox/list")["data"]["gift_box"].Childs.Select(g => g["gift_id"].Value).ToList();
                EvdeMex.App.ReversiD.Prefs.UserPrefs.LoginBonusNextCheckTime = 0;
                Game.Tap("TAB_MENU");
                Assert.True(Game.RunUntil(() => Reply(replies, "/member/loginbonus") != null, 15), "no login bonus asked");
                var daily = Reply(replies, "/member/loginbonus")["daily_login_bonus"];
                var reward = daily["reward"][daily["dist_reward"].AsInt];
                var title = "總計" + daily["increase_login_count"].AsInt + "天的獎勵";
                Assert.True(Game.RunUntil(() => Stage.Find("DailyLoginBonusView") != null, 15), "no login bonus:\n" + Game.Texts);
                Game.Tap("DailyLoginBonusView");
                Assert.True(Game.RunUntil(() => Game.Shows(title) && Game.Shows(reward["amount"].AsInt.ToString("N0") + "金幣"), 10), "no day's bonus:\n" + Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => !Game.Shows(title), 10));
                Game.Tap("TAB_PVP_BATTLE");
                Game.ClosePopupsUntil("GiftboxButton");

                // The day's bonus is the gift box's one new gift; received, it is added to the gold the server keeps (tests
                // before may have changed it behind the game's back), which the header then shows.
                var gold = Game.Ask("/member/getuserdata")["data"]["gold"].AsInt;
                Game.Tap("GiftboxButton");
                Assert.True(Game.RunUntil(() => Reply(replies, "/giftbox/list") != null && Game.Names().Contains("receive_btn"), 15), "no gift box");
                var gifts = Reply(replies, "/giftbox/list")["gift_box"].Childs.ToList();
                var given = gifts.Where(g => !before.Contains(g["gift_id"].Value)).ToList();
                Assert.Single(given);
                Assert.Equal(new[] { "登入獎勵", reward["reward_type"].Value, reward["amount"].Value }, new[] { given[0]["title"].Value, given[0]["reward_type"].Value, given[0]["amount"].Value });
                Game.Tap("receive_btn", gifts.IndexOf(given[0]) + 1);
                Assert.True(Game.RunUntil(() => UserManager.Instance.User.Gold == gold + reward["amount"].AsInt && Game.Shows((gold + reward["amount"].AsInt).ToString()), 15), "no bonus gold:\n" + Game.Texts);
                Game.ClosePopupsUntil("close_btn");
                Game.Tap("close_btn");

                // Another login that day: no bonus, nothing new in the box.
                lock (replies) { replies.Clear(); }
                EvdeMex.App.ReversiD.Prefs.UserPrefs.LoginBonusNextCheckTime = 0;
                Game.Tap("TAB_MENU");
                Assert.True(Game.RunUntil(() => Reply(replies, "/member/loginbonus") != null, 15), "no login bonus asked");
                Assert.True(Reply(replies, "/member/loginbonus")["daily_login_bonus"]["dist_reward"] == null, "a bonus again");
                Assert.Equal(gifts.Count - 1, Game.Ask("/giftbox/list")["data"]["gift_box"].Count);
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                Game.ClosePopupsUntil("TAB_PVP_BATTLE");
                Game.Tap("TAB_PVP_BATTLE");
                Game.ClosePopupsUntil("VSCPUButton");
            }
        }

        /// <summary>A view's fade with no target (the view itself) that removes its earlier tweens wins over a slower fade the other way begun before it.</summary>
        [Fact]
        public void AViewsOwnFadeDropsItsEarlierOppositeFade()
        {
            var shown = new AppDisplayObjectContainer();
            shown.FadeOut(null, 2f);
            shown.FadeIn(null, 0.1f, 0f, true);
            var hidden = new AppDisplayObjectContainer();
            hidden.FadeIn(null, 2f);
            hidden.FadeOut(null, 0.1f, 0f, true);
            var end = UnityEngine.Time.time + 3f;
            Game.RunUntil(() => UnityEngine.Time.time > end);
            Assert.Equal(1f, shown.alpha);
            Assert.Equal(0f, hidden.alpha);
        }

        private static JSONNode Reply(List<Tuple<string, JSONNode>> replies, string path)
        {
            lock (replies) { return replies.Where(r => r.Item1 == path).Select(r => r.Item2).LastOrDefault(); }
        }
    }
}
