// Stand-in for the game's server (not the real server's code), the home's login days and messages:
// each user's days of login (the game's days of its /member/loginbonus), whose streak the continuous
// login bonus counts (a new user: 1) and whose first login of a day alone gets the daily bonus: the
// reward of the user's day of login (the daily bonus's rewards in turn), given into its gift box as the
// data file's 登入獎勵 gift (giftbox/list.txt), which the days' bonuses given take the place of (Gifts),
// and the inbox's messages given to each user (/member/message), which its message history
// (/member/messagehistlist, /member/messagehistdesc) lists.
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        // Each user's last day of login (yyyyMMdd) and its streak of days, "day streak"; the messages given to each user.
        private readonly Dictionary<string, string> mLoginDays = new Dictionary<string, string>();
        private readonly Dictionary<string, JSONNode> mMessageHistory = new Dictionary<string, JSONNode>();
        // The gift box's login bonus (the data file's gift of that title), and each user's daily bonuses given, gifts
        // numbered from LOGIN_GIFT_IDS on by the day of login (the file's gifts are numbered below it).
        private const string LOGIN_GIFT_TITLE = "登入獎勵";
        private const int LOGIN_GIFT_IDS = 1000;
        private readonly Dictionary<string, JSONNode> mLoginGifts = new Dictionary<string, JSONNode>();

        /// <summary>The continuous login bonus of the user's streak of days, today's login counted.</summary>
        private void LoginStreak(string me, JSONNode data)
        {
            DateTime today = DateTimeUtils.ToJapaneaseDateTime(Now()).Date;
            string kept;
            int streak = 1;
            if (mLoginDays.TryGetValue(me ?? string.Empty, out kept))
            {
                string[] parts = kept.Split(' ');
                string yesterday = today.AddDays(-1).ToString("yyyyMMdd");
                bool again = parts[0] == today.ToString("yyyyMMdd");
                streak = again ? int.Parse(parts[1]) : parts[0] == yesterday ? int.Parse(parts[1]) + 1 : 1;
                // The day's bonus is given at its first login: a later check that day distributes none.
                if (again) { data["daily_login_bonus"].Remove("dist_reward"); }
            }
            mLoginDays[me ?? string.Empty] = today.ToString("yyyyMMdd") + " " + streak;
            // The bonus distributed (the day's first login) is given into the gift box.
            if (data["daily_login_bonus"]["dist_reward"] != null) { LoginGift(me, data["daily_login_bonus"]); }
            // The bonus comes each period of days (the file's count and days remaining).
            JSONNode bonus = data["continuous_login_bonus"];
            int period = bonus["continuous_login_count"].AsInt + bonus["remain"].AsInt;
            bonus["continuous_login_count"].AsInt = streak;
            bonus["remain"].AsInt = (period - streak % period) % period;
        }

        /// <summary>The day's bonus: the reward of the user's day of login (its bonuses given, and this one), into its gift box.</summary>
        private void LoginGift(string me, JSONNode daily)
        {
            JSONNode given;
            if (!mLoginGifts.TryGetValue(me ?? string.Empty, out given)) { given = new JSONArray(); }
            int day = given.Count + 1;
            daily["increase_login_count"].AsInt = day;
            daily["dist_reward"].AsInt = (day - 1) % daily["reward"].Count;
            daily["progress"].AsInt = daily["dist_reward"].AsInt + 1;
            JSONNode gift = null;
            foreach (JSONNode fixedGift in DataFile("giftbox/list")["gift_box"].Childs)
            {
                if (fixedGift["title"].Value == LOGIN_GIFT_TITLE) { gift = Fill(fixedGift, new JSONClass(), PvP.Url); }
            }
            JSONNode reward = daily["reward"][daily["dist_reward"].AsInt];
            foreach (var key in ((JSONClass)reward).Keys) { gift[key] = reward[key]; }
            gift["gift_id"].AsInt = LOGIN_GIFT_IDS + day;
            gift["receive_time"] = new JSONData(Now());
            given.Add(gift);
            mLoginGifts[me ?? string.Empty] = given;
        }

        /// <summary>The user's gift box of the file's gifts: the daily bonuses given to the user in place of the file's login bonus.</summary>
        private JSONNode Gifts(string me, JSONNode gifts)
        {
            var box = new JSONArray();
            JSONNode given;
            foreach (JSONNode gift in gifts.Childs)
            {
                if (gift["title"].Value != LOGIN_GIFT_TITLE) { box.Add(gift); }
                else if (mLoginGifts.TryGetValue(me ?? string.Empty, out given)) { foreach (JSONNode bonus in given.Childs) { box.Add(JSON.Parse(bonus.ToString())); } }
            }
            return box;
        }

        /// <summary>The message history's paths: the messages given to the user (one asked: that one).</summary>
        private string MessageHistory(string path, string me, JSONNode request, JSONNode data)
        {
            JSONNode given;
            if (!mMessageHistory.TryGetValue(me ?? string.Empty, out given)) { given = new JSONArray(); }
            if (path == "/member/messagehistlist")
            {
                data["message"] = JSON.Parse(given.ToString());
                return null;
            }
            foreach (JSONNode message in given.Childs)
            {
                if (message["message_id"].Value == request["message_id"].Value)
                {
                    foreach (var key in ((JSONClass)message).Keys) { data[key] = message[key]; }
                    return null;
                }
            }
            return "errors.message.nosuchmessage";
        }
    }
}
