// Stand-in for the game's server (not the real server's code), the home's login days and messages:
// each user's days of login (the game's days of its /member/loginbonus), whose streak the continuous
// login bonus counts (a new user: 1) and whose first login of a day alone gets the daily bonus, and the
// inbox's messages given to each user (/member/message), which its message history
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
            // The bonus comes each period of days (the file's count and days remaining).
            JSONNode bonus = data["continuous_login_bonus"];
            int period = bonus["continuous_login_count"].AsInt + bonus["remain"].AsInt;
            bonus["continuous_login_count"].AsInt = streak;
            bonus["remain"].AsInt = (period - streak % period) % period;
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
