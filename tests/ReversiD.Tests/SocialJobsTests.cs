using System.Linq;
using System.Reflection;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using SimpleJSON;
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

        /// <summary>The home screen with nothing over it (the mission list's rows have mission_btn buttons too).</summary>
        private static bool AtHome()
        {
            var names = Game.Names();
            return names.Contains("GiftBoxButton_S") && names.Contains("MissionButton") && !names.Contains("ModalCloseButtonBackable")
                && !names.Contains("NavigationBar") && !names.Contains("WebViewFooter") && !names.Any(n => n.StartsWith("AlertButton_"));
        }

        /// <summary>Starts the game (once) and waits for the home screen's buttons, past the login bonus.</summary>
        private static void Home()
        {
            Game.StartAtHome();
            for (int i = 0; i < 30 && !AtHome(); i++)
            {
                var names = Game.Names();
                var alertButton = names.FirstOrDefault(n => n.StartsWith("AlertButton_"));
                if (alertButton != null) { Game.Tap(alertButton); }
                else if (names.Contains("DailyLoginBonusView")) { Game.Tap("DailyLoginBonusView"); }
                else if (i > 10) { StepTowardHome(); }
                Game.RunFor(1);
            }
            Assert.True(AtHome(), "no home screen: " + string.Join(", ", Stage.VisibleNames()) + "\n" + Game.Texts);
        }

        private static void Close(string button)
        {
            Game.Tap(button);
            if (!Game.RunUntil(() => AtHome(), 10))
            {
                GoHome(); // a tap made while the screen was still busy
            }
        }

        // Job 12: the mission list opens from home with each mission of the server's list and its progress.
        [Fact]
        public void MissionListShowsTheServersMissionsAndProgress()
        {
            Home();
            Game.Tap("MissionButton");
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

        // Job 11: the gift box opens from home with the server's gifts; one received moves to the history.
        [Fact]
        public void GiftBoxListsTheServersGifts()
        {
            Home();
            Game.Tap("GiftboxButton");
            var gifts = Game.ServerData("giftbox/list")["gift_box"].AsArray;
            Assert.True(Game.RunUntil(() => Game.Shows(gifts[0]["title"].Value), 15), Game.Texts);
            foreach (SimpleJSON.JSONNode g in gifts)
            {
                Assert.True(Game.Shows(g["title"].Value), Game.Texts);
            }
            // Job 11's history: the gift received leaves the list and shows in the history tab.
            try
            {
                Game.Tap("receive_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Any(n => n.StartsWith("AlertButton_")), 15), Game.Texts);
                Game.Tap(Stage.VisibleNames().First(n => n.StartsWith("AlertButton_")));
                Assert.True(Game.RunUntil(() => gifts.Childs.Count(g => !Game.Shows(g["title"].Value)) == 1, 10), Game.Texts);
                var received = gifts.Childs.First(g => !Game.Shows(g["title"].Value))["title"].Value;
                for (int i = 0; i < 3 && !Game.Shows(received); i++)
                {
                    if (Stage.VisibleNames().Contains("tab_2_btn")) { Game.Tap("tab_2_btn"); } // the history tab (a tap while the list reloads is ignored)
                    Game.RunUntil(() => Game.Shows(received), 5);
                }
                Assert.True(Game.Shows(received), received + "\n" + Game.Texts);
            }
            finally
            {
                GoHome();
            }
        }

        // Job 10: the friend search from the menu asks the server for the typed player id; an id that no user
        // has gets the game's alert for it (errors.uqid.invalid) and no one to apply to.
        [Fact]
        public void FriendSearchForAnIdNoUserHasShowsTheGamesAlert()
        {
            Home();
            Game.Tap("TAB_MENU");
            Player.Program.Run("scroll 400");
            Game.Tap("MenuCellLabel_FriendApply");
            var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc") && Find<FriendSearchView>(root, v => v.stage != null) != null, 15), string.Join(", ", Stage.VisibleNames()));
            var search = Find<FriendSearchView>(root, v => v.stage != null);
            search.FriendId = "1234 5678 9012";
            Game.RunFor(0.5);
            Game.Tap("search_btn");
            var message = APIStatusInfoTable.GetMessage(APIStatus.ERRORS_UQID_INVALID);
            Assert.True(Game.RunUntil(() => Game.Shows(message), 15), Game.Texts);
            Assert.DoesNotContain("apply_btn", Stage.VisibleNames());
            Game.Tap("AlertButton_LIGHT_BROWN_2");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("search_btn") || Stage.VisibleNames().Contains("input_mc"), 10), string.Join(", ", Stage.VisibleNames()));
            Close("back_btn");
        }

        // Job 10: the menu's friend list lists the server's friends; once the last is deleted (the list's
        // delete, /friend/delete), the list the server gives is empty.
        [Fact]
        public void FriendListIsEmptyAfterTheLastDelete()
        {
            Home();
            var lists = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
            if (Game.Ask("/friend/list")["data"]["friend"].Count == 0)
            {
                // Another test deleted this player's last friend: a new device's user becomes one (applied to, it agrees).
                var device = new SimpleJSON.JSONClass();
                device["uuid"] = Game.Ask("/auth/uuid")["data"]["uuid"].Value;
                var session = Game.Ask("/auth/session", device)["data"]["session"].Value;
                var apply = new SimpleJSON.JSONClass();
                apply["user_id"] = Game.Ask("/member/getuserdata", null, null, session)["data"]["user_id"].Value;
                Game.Ask("/friend/apply", apply);
                var agree = new SimpleJSON.JSONClass();
                agree["friend_request_no"] = Game.Ask("/friend/requestlist", null, null, session)["data"]["request"][0]["friend_request_no"].Value;
                Game.Ask("/friend/agree", agree, null, session);
            }
            System.Action<string, SimpleJSON.JSONNode> replied = (path, data) => { if (path == "/friend/list") { lock (lists) { lists.Add(data); } } };
            GameServer.Server.Replied += replied;
            try
            {
                OpenMenu("MenuCellLabel_Friends");
                Assert.True(Game.RunUntil(() => lists.Count == 1, 15), Game.Texts);
                var friends = lists[0]["friend"].Childs.ToList();
                Assert.NotEmpty(friends);
                Assert.True(Game.RunUntil(() => Game.Shows(friends[0]["user_name"].Value), 15), Game.Texts);
                foreach (var friend in friends)
                {
                    bool deleted = false;
                    var api = new FriendDeleteAPI(EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.Session);
                    api.RegisterCallback((sender, id, count) => deleted = true, (sender, error) => { });
                    api.Send(ulong.Parse(friend["user_id"].Value));
                    Assert.True(Game.RunUntil(() => deleted, 10), "not deleted: " + friend["user_id"].Value);
                }
                Game.Tap("back_btn");
                OpenMenu("MenuCellLabel_Friends");
                Assert.True(Game.RunUntil(() => lists.Count == 2, 15), Game.Texts);
                Assert.Equal(0, lists[1]["friend"].Count);
                Assert.Equal(0, lists[1]["curr_friend"].AsInt);
                Assert.False(Game.Shows(friends[0]["user_name"].Value), Game.Texts);
            }
            finally
            {
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        // Job 10: the menu's friend requests list only the requests made to the player (none, then a new user's);
        // agreeing to it (yes_btn, /friend/agree) adds that user to the friends the player had.
        [Fact]
        public void FriendRequestListsTheRequestMadeAndAgreeingAddsTheFriend()
        {
            Home();
            var had = Game.Ask("/friend/list")["data"]["friend"].Childs.Select(f => f["user_id"].Value).ToList();
            var device = new JSONClass();
            device["uuid"] = Game.Ask("/auth/uuid")["data"]["uuid"].Value;
            var session = Game.Ask("/auth/session", device)["data"]["session"].Value;
            var newUser = Game.Ask("/member/getuserdata", null, null, session)["data"]["user_id"].Value;
            var lists = new System.Collections.Generic.List<JSONNode>();
            System.Action<string, JSONNode> replied = (path, data) => { if (path == "/friend/requestlist" || path == "/friend/list") { lock (lists) { lists.Add(data); } } };
            GameServer.Server.Replied += replied;
            try
            {
                OpenMenu("MenuCellLabel_FriendRequests");
                Assert.True(Game.RunUntil(() => lists.Count == 1, 15), Game.Texts);
                Assert.Equal(0, lists[0]["request"].Count);
                Game.Tap("back_btn");
                var apply = new JSONClass();
                apply["user_id"] = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.Session.UserId.ToString();
                Game.Ask("/friend/apply", apply, null, session);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_FriendRequests"), 10), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("MenuCellLabel_FriendRequests");
                Assert.True(Game.RunUntil(() => lists.Count == 2 && Stage.VisibleNames().Contains("yes_btn"), 15), Game.Texts);
                Assert.Equal(new[] { newUser }, lists[1]["request"].Childs.Select(r => r["user_id"].Value));
                Game.Tap("yes_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Any(n => n.StartsWith("AlertButton_")), 15), Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_Friends"), 10), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("MenuCellLabel_Friends");
                Assert.True(Game.RunUntil(() => lists.Count == 3, 15), Game.Texts);
                Assert.Equal(had.Concat(new[] { newUser }), lists[2]["friend"].Childs.Select(f => f["user_id"].Value));
            }
            finally
            {
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        // Job 10: a player who searches its own id and applies, and one who applies to a user already its friend, is
        // refused with the game's texts (errors.friend.cannotfriendyourself, errors.friend.alreadyfriend); agreeing to
        // that friend's earlier request counts no second friend.
        [Fact]
        public void FriendApplyToItselfOrToAFriendIsRefused()
        {
            Home();
            var device = new JSONClass();
            device["uuid"] = Game.Ask("/auth/uuid")["data"]["uuid"].Value;
            var session = Game.Ask("/auth/session", device)["data"]["session"].Value;
            var other = Game.Ask("/member/getuserdata", null, null, session)["data"];
            var toMe = new JSONClass();
            toMe["user_id"] = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.Session.UserId.ToString();
            Game.Ask("/friend/apply", toMe, null, session);
            var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
            System.Action<string, string> apply = (id, shown) => {
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc") && Find<FriendSearchView>(root, v => v.stage != null) != null, 15), string.Join(", ", Stage.VisibleNames()));
                Find<FriendSearchView>(root, v => v.stage != null).FriendId = id;
                Game.RunFor(0.5);
                Game.Tap("search_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("apply_btn"), 15), Game.Texts);
                Game.Tap("apply_btn");
                Assert.True(Game.RunUntil(() => Game.Shows(shown), 15), Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
            };
            try
            {
                OpenMenu("MenuCellLabel_FriendApply");
                apply(Game.Ask("/member/getuserdata")["data"]["user_uqid"].Value, APIStatusInfoTable.GetMessage(APIStatus.ERRORS_FRIEND_CANNOTFRIENDYOURSELF));
                apply(other["user_uqid"].Value, "已送出戰友申請。");
                var agree = new JSONClass();
                agree["friend_request_no"] = Game.Ask("/friend/requestlist", null, null, session)["data"]["request"][0]["friend_request_no"].Value;
                Game.Ask("/friend/agree", agree, null, session);
                apply(other["user_uqid"].Value, APIStatusInfoTable.GetMessage(APIStatus.ERRORS_FRIEND_ALREADYFRIEND));

                int friends = Game.Ask("/friend/list")["data"]["curr_friend"].AsInt;
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_FriendRequests"), 10), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("MenuCellLabel_FriendRequests");
                // The friend's request, in the list's order.
                var requests = Game.Ask("/friend/requestlist")["data"]["request"].Childs.Select(r => r["user_id"].Value).ToList();
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("yes_btn"), 15), Game.Texts);
                Game.Tap("yes_btn", requests.IndexOf(other["user_id"].Value) + 1);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Any(n => n.StartsWith("AlertButton_")), 15), Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                var user = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User;
                Assert.True(Game.RunUntil(() => user.CurrentFriend == friends && Game.Shows(friends + "/" + user.MaxFriend), 10), user.CurrentFriend + " friends:\n" + Game.Texts);
            }
            finally
            {
                GoHome();
            }
        }

        // Job 14: the card box's stamp settings: two slots of the first set swapped and saved (/stamp/save);
        // the screen opened again is given the set as saved (the server keeps each user's sets).
        [Fact]
        public void StampSetSavedStaysSetWhenReopened()
        {
            Home();
            var saves = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
            var lists = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
            System.Action<string, SimpleJSON.JSONNode> requested = (path, data) => { if (path == "/stamp/save") { lock (saves) { saves.Add(data); } } };
            System.Action<string, SimpleJSON.JSONNode> replied = (path, data) => { if (path == "/stamp/list") { lock (lists) { lists.Add(data); } } };
            GameServer.Server.Requested += requested;
            GameServer.Server.Replied += replied;
            try
            {
                Game.Tap("TAB_CARD_BOX");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("stamp_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("stamp_btn");
                Assert.True(Game.RunUntil(() => lists.Count == 1 && Stage.VisibleNames().Contains("swap_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                var before = lists[0]["stamp_set"][0]["stamp_id"].Childs.Select(n => n.Value).ToList();
                Game.Tap("swap_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("ok_btn"), 10), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("btn_0");
                Game.Tap("btn_4");
                Game.Tap("ok_btn");
                Assert.True(Game.RunUntil(() => saves.Count == 1 && Stage.VisibleNames().Contains("swap_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                var saved = saves[0]["stamp_set"][0]["stamp_id"].Childs.Select(n => n.Value).ToList();
                Assert.Equal(before[0], saved[4]);
                Assert.Equal(before[4], saved[0]);

                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("stamp_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("stamp_btn");
                Assert.True(Game.RunUntil(() => lists.Count == 2, 15), Game.Texts);
                for (int i = 0; i < saves[0]["stamp_set"].Count; i++)
                {
                    Assert.Equal(saves[0]["stamp_set"][i]["stamp_id"].Childs.Select(n => n.Value), lists[1]["stamp_set"][i]["stamp_id"].Childs.Select(n => n.Value));
                }
            }
            finally
            {
                GameServer.Server.Requested -= requested;
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        /// <summary>The menu tab's item of that label, its list scrolled to it.</summary>
        private static void OpenMenu(string label)
        {
            Game.Tap("TAB_MENU");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_UserInfo"), 10), string.Join(", ", Stage.VisibleNames()));
            for (int i = 0; i < 20 && !Stage.VisibleNames().Contains(label); i++)
            {
                var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
                var list = Find<ScrollView>(root, v => v.stage != null);
                list.ScrollY = Mathf.Clamp(list.ScrollY - 200, list.MinScrollY, list.MaxScrollY);
                Game.RunFor(0.3);
            }
            Game.Tap(label);
        }

        // Job 2: the home's news button opens the page the server serves at /common/getnews's news_url,
        // made from its news items, and the news is marked read (/news/check, then news_update off).
        [Fact]
        public void NewsOpensTheServedPageAndIsChecked()
        {
            Home();
            bool unread = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User.Summary.NewsUpdate;
            var asked = new System.Collections.Generic.List<string>();
            SimpleJSON.JSONNode news = null;
            System.Action<string, SimpleJSON.JSONNode> requested = (path, data) => { lock (asked) { asked.Add(path); } };
            System.Action<string, SimpleJSON.JSONNode> replied = (path, data) => { if (path == "/common/getnews") { news = data; } };
            GameServer.Server.Requested += requested;
            GameServer.Server.Replied += replied;
            try
            {
                Game.Tap("NewsButton");
                Assert.True(Game.RunUntil(() => news != null && WebViewObject.Shown != null, 15), Game.Texts);
                Assert.False(EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User.Summary.NewsUpdate);
                if (unread) { Assert.Contains("/news/check", asked); }
                Assert.StartsWith(System.Environment.GetEnvironmentVariable("REVERSID_SERVER") + "/news", news["news_url"].Value);
                var page = new System.Net.Http.HttpClient().GetStringAsync(news["news_url"].Value).Result;
                foreach (var item in Game.ServerData("common/getnews")["news"].Childs)
                {
                    Assert.Contains(item["title"].Value, page);
                    Assert.Contains(item["body"].Value, page);
                }
                WebViewObject.Shown.CallFromPage("hideIndicator"); // the page's "loaded", which ends the screen's lock
                Game.Tap("close_btn");
            }
            finally
            {
                GameServer.Server.Requested -= requested;
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        // Job 2: a news link to the gift box (moveTo?page=GIFTBOX) opens it over the menu tab; closed, it
        // leaves the menu, whose cells take taps.
        [Fact]
        public void GiftBoxFromANewsLinkClosesToTheMenu()
        {
            Home();
            try
            {
                Game.Tap("NewsButton");
                Assert.True(Game.RunUntil(() => WebViewObject.Shown != null, 15), Game.Texts);
                WebViewObject.Shown.CallFromPage("hideIndicator");
                WebViewObject.Shown.CallFromPage("moveTo?page=GIFTBOX");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("GiftBoxTab"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("close_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_UserInfo"), 10), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("MenuCellLabel_UserInfo");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("UserInfoView"), 15), string.Join(", ", Stage.VisibleNames()));
            }
            finally
            {
                GoHome();
            }
        }

        // Job 2: the menu's message history lists the messages given to the player (the inbox's, at its
        // first home); a tap reads one (/member/messagehistdesc) and shows its text.
        [Fact]
        public void MessageHistoryListsTheMessagesAndReadsOne()
        {
            Home();
            try
            {
                var messages = Game.ServerData("member/message")["message"].Childs.ToList();
                Assert.True(messages.Count >= 2);
                OpenMenu("MenuCellLabel_Messages");
                Assert.True(Game.RunUntil(() => messages.All(m => Game.Shows(m["text"].Value)), 15), Game.Texts);
                var asked = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
                System.Action<string, SimpleJSON.JSONNode> requested = (path, data) => { if (path == "/member/messagehistdesc") { lock (asked) { asked.Add(data); } } };
                GameServer.Server.Requested += requested;
                try
                {
                    Game.Tap("MessageCell");
                    Assert.True(Game.RunUntil(() => asked.Count == 1 && Stage.VisibleNames().Any(n => n.StartsWith("AlertButton_")), 15), Game.Texts);
                }
                finally
                {
                    GameServer.Server.Requested -= requested;
                }
                var read = messages.First(m => m["message_id"].Value == asked[0]["message_id"].Value);
                Assert.Equal(read["type"].Value, asked[0]["type"].Value);
                // The detail's alert: its text and, for a message with a link, its button.
                Assert.True(Game.Shows(read["text"].Value), Game.Texts);
                if (read["button_text"] != null) { Assert.True(Game.Shows(read["button_text"].Value), Game.Texts); }
                Game.Tap("AlertButton_LIGHT_BROWN_2");
            }
            finally
            {
                GoHome();
            }
        }

        // Job 2: the card box's event notices list the server's notice cards; a card's notice switched in
        // its detail (/notification/setnotification) is kept: the list asked again shows it switched.
        [Fact]
        public void NoticeSettingChangedInTheDetailIsKept()
        {
            Home();
            var lists = new System.Collections.Generic.List<SimpleJSON.JSONNode>();
            System.Action<string, SimpleJSON.JSONNode> replied = (path, data) => { if (path == "/notification/list") { lock (lists) { lists.Add(data); } } };
            GameServer.Server.Replied += replied;
            try
            {
                Game.Tap("TAB_CARD_BOX");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("notification_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("notification_btn");
                Assert.True(Game.RunUntil(() => lists.Count == 1 && Stage.VisibleNames().Contains("Piece"), 15), string.Join(", ", Stage.VisibleNames()));
                Assert.Equal(2, lists[0]["notification_card"].Count);
                var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
                var thumb = Find<CardThumbnail>(root, t => t.stage != null && t.Card != null);
                var cardId = thumb.Card.Id;
                var before = lists[0]["notification_card"].Childs.First(c => c["card_id"].Value == cardId);
                bool wasSet = before["set_time"].AsDouble > 0;
                // A tap on that card's thumbnail (its part that takes taps), as the player does.
                var touched = Find<DisplayObject>(thumb, d => d.hasEventListener(MouseEvent.MOUSE_DOWN)) ?? thumb;
                var name = touched.name;
                touched.name = "notice-card";
                Game.Tap("notice-card");
                touched.name = name;
                Assert.True(Game.RunUntil(() => Find<EventNotificationCell>(root, c => c.stage != null) != null && Game.Shows(before["name"].Value), 15), Game.Texts);
                var button = Find<DisplayObject>(Find<EventNotificationCell>(root, c => c.stage != null), d => d.name == "btn_mc");
                button.name = "notice-switch";
                Game.Tap("notice-switch");
                // Switching a notice on first warns of the card's events.
                System.Func<string> positive = () => Stage.VisibleNames().FirstOrDefault(n => n.StartsWith("AlertButton_DARK_BROWN"));
                if (!wasSet) { Assert.True(Game.RunUntil(() => positive() != null, 10), Game.Texts + string.Join(", ", Stage.VisibleNames())); Game.Tap(positive()); }
                Game.RunUntil(() => { var b = Stage.VisibleNames().FirstOrDefault(n => n.StartsWith("AlertButton_")); if (b != null) { Game.Tap(b); } return false; }, 3);
                // Back to the list, then to the card box; the notices opened again are asked of the server again.
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("Icon_Notification"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("back_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("notification_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("notification_btn");
                Assert.True(Game.RunUntil(() => lists.Count == 2, 15), Game.Texts);
                var after = lists[1]["notification_card"].Childs.First(c => c["card_id"].Value == cardId);
                Assert.Equal(!wasSet, after["set_time"].AsDouble > 0);
                Assert.Equal(lists[0]["notification_set_count"].AsInt + (wasSet ? -1 : 1), lists[1]["notification_set_count"].AsInt);
            }
            finally
            {
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        // Job 13: the class match ranking (PvP, class match, ranking) lists the ranking the server answered (the
        // data file's users among the users with a class match record), each row with its place and class points,
        // the list scrolled to it as the player does.
        [Fact]
        public void ClassMatchRankingShowsTheServersRanking()
        {
            Home();
            Game.Tap("VSPlayerButton");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("classMatch_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("classMatch_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("ranking_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            JSONNode ranking = null;
            System.Action<string, JSONNode> replied = (path, data) => { if (path == "/classmatch/ranking") { ranking = data["ranking"]; } };
            GameServer.Server.Replied += replied;
            Game.Tap("ranking_btn");
            bool shown = Game.RunUntil(() => ranking != null && Game.Shows(ranking[0]["user_name"].Value), 15);
            GameServer.Server.Replied -= replied;
            Assert.True(shown, Game.Texts);
            Assert.Subset(ranking.Childs.Select(r => r["user_name"].Value).ToHashSet(), Game.ServerData("classmatch/ranking")["ranking"].Childs.Select(r => r["user_name"].Value).ToHashSet());
            foreach (JSONNode r in ranking.Childs)
            {
                var row = r["user_name"].Value + "\n" + r["ranking"].AsInt + "\n" + r["class_point"].AsInt + "P";
                for (int i = 0; i < 30 && !Game.Shows(row); i++) { Player.Program.Run("scroll 100"); }
                Assert.True(Game.Shows(row), row + ":\n" + Game.Texts);
            }
            Close("TAB_PVP_BATTLE");
        }

        // Job 13: the season report (PvP, class match, season report): the season chosen from the server's list is
        // shown with each battle record's count, wins and the win rate worked out from them.
        [Fact]
        public void SeasonReportShowsTheChosenSeasonsWinRates()
        {
            Home();
            try
            {
                Game.Tap("VSPlayerButton");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("classMatch_btn"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("classMatch_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("SeasonReportButton"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.Tap("SeasonReportButton");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("SelectButtonCell"), 15), string.Join(", ", Stage.VisibleNames()));
                var season = Game.ServerData("classmatch/report")["season_list"][0]["season"].Value;
                Game.Tap("SelectButtonCell"); // the first season of the list
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("SeasonReportDetailView"), 15), string.Join(", ", Stage.VisibleNames()));
                Game.RunFor(1);
                Assert.True(Game.Shows(season.Substring(0, 4) + "." + season.Substring(4)), Game.Texts);
                foreach (SimpleJSON.JSONNode record in Game.ServerData("classmatch/reportdetail")["battle_record"].Childs)
                {
                    int count = record["battle_count"].AsInt, won = record["battle_won_count"].AsInt;
                    Assert.True(Game.Shows(count.ToString()) && Game.Shows(won.ToString()), Game.Texts);
                    Assert.True(Game.Shows((100.0 * won / count).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)), Game.Texts);
                }
            }
            finally
            {
                GoHome();
            }
        }

        // Job 13: the BW match (PvP list, its event cell): the battle term shows both teams' leaders and win totals of
        // /bwmatch/info, and its ranking (/bwmatch/ranking) each ranked player with place and wins.
        [Fact]
        public void BWMatchRankingShowsTheServersRanking()
        {
            Home();
            try
            {
                Game.Tap("VSPlayerButton");
                var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
                System.Func<BattleAreaCell> cell = () => Find<BattleAreaCell>(root, c => c.stage != null && c.TargetArea is EvdeMex.App.ReversiD.Main.Models.BWMatchAreaModel);
                Assert.True(Game.RunUntil(() => cell() != null, 15), string.Join(", ", Stage.VisibleNames()));
                Stage.Tap(cell());
                // A BW match not joined yet opens on its team entry (PvPScreensTests): the white team is joined.
                if (Game.RunUntil(() => Stage.VisibleNames().Contains("w_entry_btn") || Stage.VisibleNames().Contains("ranking_btn"), 15) && Stage.VisibleNames().Contains("w_entry_btn")) { Game.Tap("w_entry_btn"); }
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("ranking_btn") && Stage.VisibleNames().Contains("gauge"), 15), string.Join(", ", Stage.VisibleNames()));
                var info = Game.ServerData("bwmatch/info");
                Assert.True(Game.RunUntil(() => Game.Shows(info["w_win_cnt"].AsInt + "W") && Game.Shows(info["b_win_cnt"].AsInt + "W"), 5), Game.Texts);
                Assert.True(Game.Shows(info["w_leader"]["user_name"].Value) && Game.Shows(info["b_leader"]["user_name"].Value), Game.Texts);
                Game.Tap("ranking_btn");
                var ranking = Game.ServerData("bwmatch/ranking")["ranking"].AsArray;
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("BWMatchRankingCell") && Game.Shows(ranking[0]["user_name"].Value), 15), Game.Texts);
                foreach (SimpleJSON.JSONNode r in ranking)
                {
                    Assert.True(Game.Shows(r["user_name"].Value) && Game.Shows(r["ranking"].AsInt.ToString()), Game.Texts);
                    Assert.True(Game.Shows(r["win_cnt"].AsInt + "W"), Game.Texts);
                }
            }
            finally
            {
                GoHome();
            }
        }

        // Job 16: the Othelloto lottery from home: its confirmation asks the current grade's price, the
        // spin is made and the prize shown is the card of the spin's reply.
        [Fact]
        public void OthellotoSpinShowsThePrizeOfTheReply()
        {
            Home();
            Game.Tap("OthellotoButton");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("spin_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            var list = Game.ServerData("othelloto/list");
            var grade = list["grade_list"].Childs.First(g => g["grade"].Value == list["gacha"]["grade"].Value);
            Game.Tap("spin_btn");
            Assert.True(Game.RunUntil(() => Game.Shows(grade["price"].AsInt + "抽"), 10), Game.Texts);
            JSONNode prize = null;
            System.Action<string, JSONNode> replied = (path, data) => { if (path == "/othelloto/spin") { prize = data["card"][0]; } };
            GameServer.Server.Replied += replied;
            Game.Tap("AlertButton_DARK_BROWN_2"); // 是
            Assert.True(Game.RunUntil(() => prize != null, 10), "no spin");
            GameServer.Server.Replied -= replied;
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

        /// <summary>Opens the missions from home and taps the "go" button of the mission whose link is the given one.</summary>
        private static void TapMissionLinkingTo(string link)
        {
            Game.Tap("MissionButton");
            var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
            System.Func<MissionCell> cell = () => Find<MissionCell>(root, c => c.stage != null && c.Mission != null && c.Mission.Link == link);
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MissionView"), 15), string.Join(", ", Stage.VisibleNames()));
            for (int i = 1; i <= 4 && cell() == null; i++)
            {
                if (Stage.VisibleNames().Contains("tab_" + i + "_btn")) { Game.Tap("tab_" + i + "_btn"); }
                Game.RunUntil(() => cell() != null, 3);
            }
            Assert.True(cell() != null, Game.Texts);
            Stage.Tap(Find<DisplayObject>(cell(), b => b.name == "mission_btn"));
        }

        // Job 12: a mission to read a web page: its button opens the page and the server clears the mission
        // (/mission/clearmission); the list then shows that mission achieved, its count at its goal.
        [Fact]
        public void MissionLinkingToAPageIsClearedWhenOpened()
        {
            Home();
            try
            {
                var mission = Game.ServerData("mission/list")["total"]["mission"].Childs.First(m => m["link"].Value.StartsWith("link_to:"));
                TapMissionLinkingTo(mission["link"].Value);
                var root = (DisplayObjectContainer)MainScene.Instance.RootController.TabBarController.TabBar.stage;
                System.Func<MissionCell> cell = () => Find<MissionCell>(root, c => c.stage != null && c.Mission != null && c.Mission.Id == mission["id"].AsInt);
                Assert.True(Game.RunUntil(() => cell() != null && cell().Mission.Status == MissionStatus.ACHIEVE, 15), Game.Texts);
                Assert.Equal(mission["clear_cnt"].AsInt, cell().Mission.Count);
                Assert.True(Game.Shows(mission["clear_cnt"].AsInt + "/" + mission["clear_cnt"].AsInt), Game.Texts);
                Assert.True(Game.Shows(mission["desc"].Value), Game.Texts);
            }
            finally
            {
                GoHome();
            }
        }

        // Job 14: the event barcode (QR code) screen, reached by a mission's link, shows the player's own id and the
        // expiry of the barcode the server issued (/member/playeridqrcode).
        [Fact]
        public void QRCodeScreenShowsThePlayersIdAndTheIssuedCodesExpiry()
        {
            Home();
            try
            {
                TapMissionLinkingTo("QR_CODE");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("qrcode_base_mc") && Game.Shows(":"), 15), Game.Texts + string.Join(", ", Stage.VisibleNames()));
                var user = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User;
                Assert.True(Game.Shows(user.DisplayUserUqId.Replace("  ", " ")), Game.Texts);
                // The reply's expire_time is the server's time + 10 minutes.
                var expected = EvdeMex.App.ReversiD.Utils.DateTimeUtils.Format24LongFromUnixTime(APIClock.Instance.Now + 600000);
                var shown = Game.Texts.Split('\n').First(l => l.Length == expected.Length && l.Substring(0, 11) == expected.Substring(0, 11));
                var apart = System.DateTime.Parse(shown) - System.DateTime.Parse(expected);
                Assert.True(System.Math.Abs(apart.TotalSeconds) < 30, shown + " vs " + expected);
            }
            finally
            {
                GoHome();
            }
        }

        // Job 14: the device-change code: the change-device page (a mission's link) asks for a code; the code the
        // server issued (/auth/passcode) is shown with the player's id.
        [Fact]
        public void DeviceChangeCodeIsIssuedForThePlayer()
        {
            Home();
            string issued = null;
            System.Action<string, SimpleJSON.JSONNode> replied = (path, data) => { if (path == "/auth/passcode") { issued = data["passcode"].Value; } };
            GameServer.Server.Replied += replied;
            try
            {
                TapMissionLinkingTo("WEBVIEW_CHANGE_DEVICE_MENU");
                Assert.True(Game.RunUntil(() => WebViewObject.Shown != null && Stage.VisibleNames().Contains("WebViewFooter"), 15), string.Join(", ", Stage.VisibleNames()));
                var page = WebViewObject.Shown;
                page.CallFromPage("changeDevicePublishPasscord"); // the page's "issue a code" button
                Assert.True(Game.RunUntil(() => issued != null && Game.Shows(issued), 15), issued + "\n" + Game.Texts);
                Assert.True(Game.Shows(EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.User.UserId.ToString()), Game.Texts);
                // Valid for a day from the server's time (passcode_expire).
                var expires = EvdeMex.App.ReversiD.Utils.DateTimeUtils.Format24LongFromUnixTime(APIClock.Instance.Now + 86400000);
                Assert.True(Game.Shows(expires.Substring(0, 13)), expires + "\n" + Game.Texts);
                var alert = Stage.all.Select(st => Find<EvdeMex.App.ReversiD.Alerts.DisplayPasscodeAlert>(st, a => a.stage != null)).First(a => a != null);
                Stage.Tap(Find<DisplayObject>(alert, b => b.name == "close_btn"));
                Assert.True(Game.RunUntil(() => !Game.Shows(issued), 10), Game.Texts);
                // The page's "disconnect Facebook": asked first, then /auth/facebookunlink and its completed alert.
                page.CallFromPage("hideIndicator"); // the reloaded page's "loaded"
                Assert.True(Game.RunUntil(() => WebViewObject.Shown == page, 10), "the page is not shown again");
                page.CallFromPage("changeDeviceDisconnectFacebook");
                Assert.True(Game.RunUntil(() => Game.Shows("確定解除連動？"), 10), Game.Texts);
                Stage.Tap(EvdeMex.App.ReversiD.Alerts.AbstractAlert.POSITIVE_LABEL);
                Assert.True(Game.RunUntil(() => Game.Shows("解除玩家資料與Facebook的連動。"), 10), Game.Texts);
            }
            finally
            {
                GameServer.Server.Replied -= replied;
                GoHome();
            }
        }

        // Job 14: the device-change page's account links: each signs in with its service, whose sign-in answers
        // that nobody is signed in, so no link is sent (/auth/*link) and the game shows its login error; once
        // closed, the page is shown again for the next link.
        [Fact]
        public void AccountLinksFromTheDeviceChangePageEndInTheGamesLoginError()
        {
            Home();
            var sent = new System.Collections.Generic.List<string>();
            System.Action<string, SimpleJSON.JSONNode> requested = (path, data) => { lock (sent) { sent.Add(path); } };
            GameServer.Server.Requested += requested;
            try
            {
                TapMissionLinkingTo("WEBVIEW_CHANGE_DEVICE_MENU");
                Assert.True(Game.RunUntil(() => WebViewObject.Shown != null && Stage.VisibleNames().Contains("WebViewFooter"), 15), string.Join(", ", Stage.VisibleNames()));
                var page = WebViewObject.Shown;
                page.CallFromPage("hideIndicator"); // the page's "loaded"
                foreach (var sns in new[] { "Facebook", "Twitter", "Line" })
                {
                    page.CallFromPage("changeDeviceConnect" + sns);
                    var error = sns.ToUpperInvariant() + "_LOGIN_ERROR";
                    Assert.True(Game.RunUntil(() => Game.Shows(error), 10), Game.Texts);
                    Game.Tap("AlertButton_LIGHT_BROWN_2"); // 關閉
                    Assert.True(Game.RunUntil(() => !Game.Shows(error) && WebViewObject.Shown == page, 10), "the page is not shown again:\n" + Game.Texts);
                }
                lock (sent) { Assert.DoesNotContain(sent, p => p.EndsWith("link")); }
            }
            finally
            {
                GameServer.Server.Requested -= requested;
                GoHome();
            }
        }

        /// <summary>Back to home from a screen, a modal web view or a pushed menu screen.</summary>
        private static void GoHome()
        {
            for (int i = 0; i < 6 && !AtHome(); i++)
            {
                StepTowardHome();
                Game.RunUntil(() => AtHome(), 3);
            }
            Assert.True(AtHome(), "not back home: " + string.Join(", ", Stage.VisibleNames()));
        }

        /// <summary>One tap toward home: an alert's button, a modal's close button, a screen's back button, the home tab.</summary>
        private static void StepTowardHome()
        {
            var names = Game.Names();
            var alertButton = names.FirstOrDefault(n => n.StartsWith("AlertButton_"));
            if (alertButton != null) { Stage.Tap(alertButton); }
            else if (names.Contains("WebViewFooter") || names.Contains("ModalCloseButtonBackable"))
            {
                if (WebViewObject.Shown != null) { WebViewObject.Shown.CallFromPage("hideIndicator"); } // a page's "loaded" ends the screen's lock
                Stage.Tap("close_btn");
            }
            else if (names.Contains("NavigationBar") && names.Contains("back_btn")) { Stage.Tap("back_btn"); }
            else if (names.Contains("TAB_PVP_BATTLE")) { Stage.Tap("TAB_PVP_BATTLE"); }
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
            Assert.True(Game.RunUntil(() => AtHome(), 10), "not back home");
        }

        // Job 14: the profile's star stones (starPiece_btn) show the balance alert (/member/vcbalance): none paid, the
        // user's kept VC free; its close leaves the profile as it was.
        [Fact]
        public void ProfileStarStonesShowTheKeptBalance()
        {
            Home();
            Game.Tap("TAB_MENU");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MenuCellLabel_UserInfo"), 15), string.Join(", ", Stage.VisibleNames()));
            Game.Tap("MenuCellLabel_UserInfo");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("starPiece_btn"), 15), string.Join(", ", Stage.VisibleNames()));
            int vc = Game.Ask("/member/getuserdata")["data"]["vc"].AsInt;
            Game.Tap("starPiece_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("close_btn"), 10), Game.Texts);
            Assert.True(Game.Shows("0個\n" + vc + "個"), Game.Texts);
            Game.Tap("close_btn");
            Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("close_btn") && Stage.VisibleNames().Contains("starPiece_btn"), 10), Game.Texts);
            Game.Tap("back_btn");
            Game.Tap("TAB_PVP_BATTLE");
            Assert.True(Game.RunUntil(() => AtHome(), 10), "not back home");
        }
    }
}
