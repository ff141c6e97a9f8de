using System.Linq;
using System.Reflection;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace ReversiD.Tests
{
    // Jobs 10 to 14 and 16: friends, the gift box, missions, rankings, the profile and the Othelloto lottery.
    public class SocialJobsTests
    {
        private readonly ITestOutputHelper mOut;

        public SocialJobsTests(ITestOutputHelper output)
        {
            mOut = output;
        }

        private static T Find<T>(DisplayObjectContainer container, System.Func<T, bool> match) where T : DisplayObject
        {
            for (int i = 0; i < container.numChildren; i++)
            {
                var c = container.getChildAt(i);
                var t = c as T;
                if (t != null && match(t)) { return t; }
                var cc = c as DisplayObjectContainer;
                if (cc != null)
                {
                    var found = Find(cc, match);
                    if (found != null) { return found; }
                }
            }
            return null;
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Starts the game (once) and waits for the home screen's buttons, past the login bonus.</summary>
        private static void Home()
        {
            Game.StartAtHome();
            for (int i = 0; i < 30 && !Stage.VisibleNames().Contains("mission_btn"); i++)
            {
                var names = Stage.VisibleNames();
                var alertButton = names.FirstOrDefault(n => n.StartsWith("AlertButton_"));
                if (alertButton != null) { Game.Tap(alertButton); }
                else if (names.Contains("DailyLoginBonusView")) { Game.Tap("DailyLoginBonusView"); }
                else if (i > 10 && names.Contains("TAB_PVP_BATTLE")) { Game.Tap("TAB_PVP_BATTLE"); }
                Game.RunFor(1);
            }
            Assert.True(Stage.VisibleNames().Contains("mission_btn"), "no home screen: " + string.Join(", ", Stage.VisibleNames()) + "\n" + Game.Texts);
        }

        private static void Close(string button)
        {
            Game.Tap(button);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("mission_btn"), 10), "not back home");
        }

        // Job 12: the mission list opens from home with each mission of the server's list and its progress.
        [Fact]
        public void MissionListShowsTheServersMissionsAndProgress()
        {
            Home();
            Game.Tap("mission_btn");
            var daily = Game.ServerData("mission/list")["daily"]["mission"].AsArray;
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MissionView"), 15), string.Join(", ", Stage.VisibleNames()));
            if (Stage.VisibleNames().Contains("tab_2_btn"))
            {
                Game.Tap("tab_2_btn"); // the daily missions' tab
            }
            Assert.True(Game.RunUntil(() => Game.Shows(daily[0]["desc"].Value), 15), Game.Texts + string.Join(", ", Stage.VisibleNames()));
            foreach (SimpleJSON.JSONNode m in daily)
            {
                Assert.True(Game.Shows(m["desc"].Value), Game.Texts);
                Assert.True(Game.Shows(m["cnt"].AsInt + "/" + m["clear_cnt"].AsInt), Game.Texts);
            }
            Close("close_btn");
        }

        // Job 11: the gift box opens from home with the server's gifts.
        [Fact]
        public void GiftBoxListsTheServersGifts()
        {
            Home();
            Game.Tap("giftbox_btn");
            var gifts = Game.ServerData("giftbox/list")["gift_box"].AsArray;
            Assert.True(Game.RunUntil(() => Game.Shows(gifts[0]["title"].Value), 15), Game.Texts);
            foreach (SimpleJSON.JSONNode g in gifts)
            {
                Assert.True(Game.Shows(g["title"].Value), Game.Texts);
            }
            Close("close_btn");
        }

        // Job 10: the friend search from home looks up the typed player id and shows who it found.
        [Fact]
        public void FriendSearchLooksUpTheTypedId()
        {
            Home();
            Game.Tap("friend_btn");
            var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc") && Find<FriendSearchView>(root, v => v.stage != null) != null, 15), string.Join(", ", Stage.VisibleNames()));
            var search = Find<FriendSearchView>(root, v => v.stage != null);
            search.FriendId = "1234 5678 9012";
            Game.RunFor(0.5);
            Game.Tap("search_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("apply_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            // The player found is the one the typed id (its digits) asked the server for.
            var found = Game.ServerData("friend/confirm");
            Assert.True(Game.Shows(found["user_name"].Value), Game.Texts);
            var confirm = Find<FriendConfirmView>(root, v => v.stage != null);
            var friend = (EvdeMex.App.ReversiD.Main.Interfaces.IFriend)Field(confirm, "mFriend");
            Assert.Equal(123456789012UL, friend.UserId);
            Game.Tap("apply_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("AlertButton_LIGHT_BROWN_2");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("search_btn") || Stage.VisibleNames().Contains("input_mc"), 10), string.Join(", ", Stage.VisibleNames()));
            Close("back_btn");
        }

        // Job 13: the class match ranking (PvP, class match, ranking) lists the server's ranked players,
        // each with its place and class points.
        [Fact]
        public void ClassMatchRankingShowsTheServersRanking()
        {
            Home();
            Game.Tap("vs_player_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("classMatch_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("classMatch_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("ranking_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("ranking_btn");
            var ranking = Game.ServerData("classmatch/ranking")["ranking"].AsArray;
            Assert.True(Game.RunUntil(() => Game.Shows(ranking[0]["user_name"].Value), 15), Game.Texts);
            foreach (SimpleJSON.JSONNode r in ranking)
            {
                Assert.True(Game.Shows(r["user_name"].Value), Game.Texts);
                Assert.True(Game.Shows(r["ranking"].AsInt.ToString()), Game.Texts);
                Assert.True(Game.Shows(r["class_point"].AsInt + "P"), Game.Texts);
            }
            Close("TAB_PVP_BATTLE");
        }

        // Job 16: the Othelloto lottery from home: its confirmation asks the current grade's price, the
        // spin is made and the prize shown is the card of the spin's reply.
        [Fact]
        public void OthellotoSpinShowsThePrizeOfTheReply()
        {
            Home();
            Game.Tap("othelloto_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("spin_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            var list = Game.ServerData("othelloto/list");
            var grade = list["grade_list"].Childs.First(g => g["grade"].Value == list["gacha"]["grade"].Value);
            Game.Tap("spin_btn");
            Assert.True(Game.RunUntil(() => Game.Shows(grade["price"].AsInt + "抽"), 10), Game.Texts);
            Game.Tap("AlertButton_DARK_BROWN_2"); // 是
            var prize = Game.ServerData("othelloto/spin")["card"][0];
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CardDetailView") && Game.Shows(prize["name"].Value), 60), Game.Texts);
            Assert.True(Game.Shows("No." + prize["card_reference_no"].AsInt), Game.Texts);
            Assert.True(Game.Shows(prize["hp"].AsInt.ToString()) && Game.Shows(prize["attack"].AsInt.ToString()), Game.Texts);
            Game.RunFor(2);
            for (int i = 0; i < 3 && !Stage.VisibleNames().Contains("spin_btn"); i++)
            {
                Game.Tap("back_btn"); // the prize's detail, then the draw's screen
                Game.RunUntil(() => Stage.VisibleNames().Contains("spin_btn"), 8);
            }
            Assert.True(Stage.VisibleNames().Contains("spin_btn"), string.Join(", ", Stage.VisibleNames()));
            Close("back_btn");
        }

        // Job 14: the profile (menu, player info) takes a new name typed in its dialog; the server's answer is shown.
        [Fact]
        public void ProfileNameChangeShowsTheTypedName()
        {
            Home();
            Game.Tap("TAB_MENU");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_UserInfo"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("MenuCellLabel_UserInfo");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("username_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("username_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("complete_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
            var alert = Find<EvdeMex.App.ReversiD.Alerts.InputUsernameAlert>(root, a => true);
            var typed = "新名" + (System.DateTime.Now.Second % 10);
            ((InputTextView)Field(alert, "mInput_mc")).Text = typed;
            Game.RunFor(0.5);
            Game.Tap("complete_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("\"" + typed + "\""), 10), Game.Texts); // the confirmation quotes it
            Game.Tap("AlertButton_DARK_BROWN_2"); // 是
            Assert.True(Game.RunUntil(() => EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User.Username == typed, 15), Game.Texts);
            Game.RunFor(1);
            var closeAlert = Stage.VisibleNames().FirstOrDefault(n => n.StartsWith("AlertButton_"));
            if (closeAlert != null)
            {
                Game.Tap(closeAlert); // the success notice
            }
            Assert.True(Game.RunUntil(() => Game.Shows(typed) && !Stage.VisibleNames().Contains("complete_btn"), 10), Game.Texts);
            Assert.Equal(typed, EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User.Username);
            Game.Tap("back_btn");
            Game.Tap("TAB_PVP_BATTLE");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("mission_btn"), 10), "not back home");
        }
    }
}
