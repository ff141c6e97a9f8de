// Stand-in for the game's server (not the real server's code): the rankings and the figures of the
// class match, the cup, the BW match and the colosseum from the users' kept state. Each user's record of a kind of
// PvP battle (cup "CP", BW match "BW", colosseum "CS") is reckoned from the battles registered (Server.PvPBattle.cs):
// the wins, the win streak, the battles, today's battles and wins, and for the cup the points their
// regist answered (the point rows each result earns). /cup/info and /bwmatch/info answer the asker's
// record (the cup's ranking: its place in the cup's ranking, 0 before its first cup battle; the BW
// teams' wins: the data file's and those of the users who joined each team; each team's friends, w_friend and b_friend,
// as /bwmatch/friend lists the team asked: the asker's friends on that team, the file's users by their team in
// bwmatch/ranking); /battle/vsplayer's colosseum its wins and plays. /classmatch/ranking,
// /cup/ranking and /bwmatch/ranking answer the ranking of the type asked, numbered from 1: "top" the
// data file's users and the users with a record (for the class match: a kept class status, in the
// current season only, ranked by class, then points; for the BW match: a team joined, ranked by wins;
// the cup's by points, with the cup title of the place), "friend" the asker and its friends
// (Server.Friends.cs), "w" and "b" (BW) the users of that team (the file's by their "team", the
// users by the team joined); /bwmatch/ranking's my_ranking is the asker's place in it (-1: not in
// it). A friend of the file's friend list is the file's user of that id. A past season's class
// figures are its report's (classmatch/reportdetail), whose season times are those of the season
// asked in classmatch/report's list. (The tower's floors and ranking: Server.Quest.cs.)
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The paths of the rankings and of the cup's and BW match's figures (called under the users' lock).</summary>
        private void Rankings(string path, string me, JSONNode request, JSONNode data)
        {
            switch (path)
            {
                case "/classmatch/ranking":
                case "/cup/ranking":
                case "/bwmatch/ranking":
                    {
                        List<JSONNode> rows = RankingRows(path, me, request, data["ranking"]);
                        var ranking = new JSONArray();
                        data["my_ranking"].AsInt = -1;
                        foreach (JSONNode row in rows)
                        {
                            row["ranking"].AsInt = ranking.Count + 1;
                            if (row["user_id"].Value == me) { data["my_ranking"].AsInt = ranking.Count + 1; }
                            ranking.Add(row);
                        }
                        if (path != "/bwmatch/ranking") { data.Remove("my_ranking"); }
                        data["ranking"] = ranking;
                    }
                    break;
                case "/cup/info":
                    {
                        JSONNode record = Record(me, "CP");
                        foreach (var key in ((JSONClass)record).Keys) { data[key] = record[key]; }
                        data["today_battle_cnt"] = record["today_play_cnt"];
                        data.Remove("today_play_cnt");
                        data.Remove("today_win_cnt");
                        // Its place among the ranked (none before a cup battle).
                        int place = 0;
                        List<JSONNode> top = RankingRows("/cup/ranking", me, new JSONClass { { "type", "top" } }, DataFile("cup/ranking")["ranking"]);
                        for (int i = 0; i < top.Count; i++) { if (top[i]["user_id"].Value == me) { place = i + 1; } }
                        data["ranking"].AsInt = place;
                        data["ranking_record"].AsInt = place;
                    }
                    break;
                case "/bwmatch/info":
                    {
                        JSONNode record = Record(me, "BW");
                        foreach (string key in new[] { "win_cnt", "continuous_win_cnt", "play_cnt", "today_win_cnt" }) { data[key] = record[key]; }
                        foreach (string user in mUsers)
                        {
                            string team;
                            if (mBWTeams.TryGetValue(user + " " + data["bwmatch_id"].Value, out team)) { data[team + "_win_cnt"].AsInt += Record(user, "BW")["win_cnt"].AsInt; }
                        }
                        foreach (string team in new[] { "w", "b" })
                        {
                            data[team + "_friend"] = TeamFriends(me, data["bwmatch_id"].Value, team, data["b_friend"][0]);
                            data[team + "_friend_cnt"].AsInt = data[team + "_friend"].Count;
                        }
                    }
                    break;
                case "/bwmatch/friend":
                    data["friend"] = TeamFriends(me, request["bwmatch_id"].Value, request["team"].Value, data["friend"][0]);
                    break;
                case "/battle/vsplayer":
                    foreach (JSONNode area in data["event"].Childs)
                    {
                        if (area["colosseum_id"] == null) { continue; }
                        JSONNode record = Record(me, "CS");
                        area["win_cnt"] = record["win_cnt"];
                        area["play_cnt"] = record["play_cnt"];
                    }
                    break;
                case "/classmatch/reportdetail":
                    // The season asked ends and is totalized when the report's list says.
                    foreach (JSONNode season in DataFile("classmatch/report")["season_list"].Childs)
                    {
                        if (season["season"].Value != request["season"].Value) { continue; }
                        foreach (string key in new[] { "season_battle_to_time", "season_totalize_to_time" }) { data[key] = Fill(season[key], request, PvP.Url); }
                    }
                    break;
            }
        }

        /// <summary>
        /// A user's record of a kind of PvP battle (its pvp_type), from the battles registered on its side in the
        /// order played: win_cnt, continuous_win_cnt (the wins since its last loss), play_cnt, today's
        /// today_play_cnt and today_win_cnt, and the points its regist answered (the cup's point rows of each result).
        /// </summary>
        private JSONNode Record(string user, string type)
        {
            JSONNode rows = DataFile("pvpbattle/regist")["cup"]["point_detail"];
            int wins = 0, streak = 0, played = 0, todayPlayed = 0, todayWins = 0, points = 0;
            foreach (PvPBattle battle in mBattles.Values)
            {
                string mine;
                if (battle.Type != type || user == null || !battle.Results.TryGetValue(user, out mine)) { continue; }
                bool today = DateTimeUtils.ToJapaneaseDateTime(battle.Start).ToString("yyyyMMdd") == Today();
                played++;
                wins += mine == "win" ? 1 : 0;
                streak = mine == "win" ? streak + 1 : 0;
                todayPlayed += today ? 1 : 0;
                todayWins += today && mine == "win" ? 1 : 0;
                foreach (JSONNode row in Points(rows, mine).Childs) { points += row["point"].AsInt; }
            }
            return new JSONClass
            {
                { "win_cnt", new JSONData(wins) }, { "continuous_win_cnt", new JSONData(streak) }, { "play_cnt", new JSONData(played) },
                { "today_play_cnt", new JSONData(todayPlayed) }, { "today_win_cnt", new JSONData(todayWins) }, { "point", new JSONData(points) },
            };
        }

        /// <summary>The asker's friends who joined that BW team, each over a copy of the file's entry (entry); the file's users by their team in bwmatch/ranking.</summary>
        private JSONArray TeamFriends(string me, string bwmatchId, string team, JSONNode entry)
        {
            var friends = new JSONArray();
            foreach (string friend in FriendIds(me))
            {
                string joined = null;
                JSONNode row = null;
                if (KnownUser(friend) != null) { mBWTeams.TryGetValue(friend + " " + bwmatchId, out joined); AsUser(row = Copy(entry), friend, me); }
                else
                {
                    // A file's user: its friend/list entry, on its team of bwmatch/ranking.
                    foreach (JSONNode listed in DataFile("bwmatch/ranking")["ranking"].Childs) { if (listed["user_id"].Value == friend) { joined = listed["team"].Value; } }
                    foreach (JSONNode listed in DataFile("friend/list")["friend"].Childs) { if (listed["user_id"].Value == friend) { row = Copy(listed); } }
                }
                if (joined != team || row == null) { continue; }
                row["is_friend"].AsBool = true;
                friends.Add(row);
            }
            return friends;
        }

        /// <summary>The user's friends: its own (Server.Friends.cs), else the data file's friend list.</summary>
        private HashSet<string> FriendIds(string me)
        {
            var friends = new HashSet<string>();
            if (mOwnFriends.Contains(me ?? string.Empty)) { friends.UnionWith(FriendsOf(me)); }
            else { foreach (JSONNode friend in DataFile("friend/list")["friend"].Childs) { friends.Add(friend["user_id"].Value); } }
            return friends;
        }

        /// <summary>
        /// The ranking's rows of the type asked, best first: the data file's (file) users and the users with a
        /// record, each over a copy of the file's first row with its figures; the friend tab's users without one too.
        /// </summary>
        private List<JSONNode> RankingRows(string path, string me, JSONNode request, JSONNode file)
        {
            string type = request["type"].Value;
            bool current = path != "/classmatch/ranking" || request["season"].Value == DataFile("classmatch/info")["season"].Value;
            var friends = new HashSet<string>();
            if (me != null) { friends.Add(me); }
            friends.UnionWith(FriendIds(me));
            var rows = new List<JSONNode>();
            var unranked = new HashSet<JSONNode>(ReferenceEqualityComparer.Instance);
            foreach (JSONNode listed in file.Childs)
            {
                if (KnownUser(listed["user_id"].Value) != null) { continue; }
                JSONNode row = JSON.Parse(listed.ToString());
                row["is_friend"].AsBool = me != null && row["user_id"].Value != me && friends.Contains(row["user_id"].Value);
                rows.Add(row);
            }
            foreach (string user in mUsers)
            {
                JSONNode row = JSON.Parse(file[0].ToString());
                AsUser(row, user, me);
                bool ranked;
                if (path == "/classmatch/ranking")
                {
                    JSONNode status = current ? ClassStatus(user) : DataFile("classmatch/reportdetail");
                    ranked = current && mClassMatch.ContainsKey(user);
                    row["class_point"] = status["class_point"];
                    row["point"] = status["class_point"];
                    row["class_rank_id"] = status["class_rank_id"];
                }
                else
                {
                    JSONNode record = Record(user, path == "/cup/ranking" ? "CP" : "BW");
                    foreach (string key in new[] { "win_cnt", "continuous_win_cnt", "play_cnt", "point" }) { if (row[key] != null) { row[key] = record[key]; } }
                    ranked = record["play_cnt"].AsInt > 0;
                    if (path == "/bwmatch/ranking")
                    {
                        // The BW match's users: those who joined a team.
                        string team;
                        if (!mBWTeams.TryGetValue(user + " " + request["bwmatch_id"].Value, out team)) { continue; }
                        row["team"] = team;
                        row.Remove("point");
                        ranked = true;
                    }
                    else { row["curr_cup_title_id"] = string.Empty; }
                }
                if (!ranked) { unranked.Add(row); }
                rows.Add(row);
            }
            // Ranked by the figures the ranking shows: the class, then the points; the cup's points; the BW match's wins.
            Func<JSONNode, long> score = row => path == "/classmatch/ranking" ? ClassOfRank(row["class_rank_id"].Value) * 1000000L + row["class_point"].AsInt
                : path == "/cup/ranking" ? row["point"].AsInt : row["win_cnt"].AsInt;
            rows = rows.OrderByDescending(score).ToList();
            if (path == "/cup/ranking")
            {
                // The cup title of each place, as the cup's thresholds give it (0: all the rest).
                JSONNode thresholds = DataFile("cup/info")["ranking_threshold"];
                int place = 0;
                foreach (JSONNode row in rows)
                {
                    if (unranked.Contains(row)) { continue; }
                    place++;
                    foreach (JSONNode threshold in thresholds.Childs)
                    {
                        if (threshold["threshold"].AsInt == 0 || place <= threshold["threshold"].AsInt) { row["curr_cup_title_id"] = threshold["title_id"].Value; break; }
                    }
                }
            }
            rows.RemoveAll(row => type == "friend" ? !friends.Contains(row["user_id"].Value) : unranked.Contains(row) || type != "top" && row["team"].Value != type);
            return rows;
        }

        /// <summary>The class of a class rank id ("di1": DI_1), as InClass names it; UNKNOWN for none.</summary>
        private static int ClassOfRank(string rankId)
        {
            foreach (ClassMatchId id in Enum.GetValues(typeof(ClassMatchId)))
            {
                if (id.ToString().ToLower().Replace("_", string.Empty) == rankId) { return (int)id; }
            }
            return (int)ClassMatchId.UNKNOWN;
        }
    }
}
