// Stand-in for the game's server (not the real server's code), its custom battle rooms: a room is
// made by /custombattle/create from the request (the creator is its promoter and first member),
// found by /custombattle/searchid, /searchdetail (with the request's conditions) and /recommend (these
// two offer only the rooms in their entry term, not full), joined by /custombattle/join in its entry term
// only, and started by its promoter (/custombattle/start ends its entry term). Its battle term is as
// long as the entry term chosen (entry_duration_min), then its totalization term (a fifth of it) and its
// result term (as long again); once that is over its members are in no room. /custombattle/info
// answers the asker's own room (or none, with no prize) with
// its top 3, the asker's own figures and a ticker line for each member's entry, /infoupdate its members
// and, once it has started, its open message (the members waiting in the entry term are taken to the
// battle), /member its members with their last logins, /ranking its members ranked by the room battles
// each registered (/pvpbattle/regist of a battle started with the room's custom_battle_id: plays, wins,
// win streak, and points by the rows of the regist file's custom_battle), /report the rooms the asker
// was in, /reportdetail one of them, /receiveprize the room's prize once a member (its gold added to
// the user's; none to open otherwise). The replies keep the data files' other fields; the rooms live
// in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string CUSTOM_BATTLE_ROOT = "/custombattle/";
        private const int FIRST_ROOM = 2001;
        private const double FAR_FUTURE = 4102444800000;
        private const int NEED_USER_NUM = 2;

        /// <summary>A room: its fields as the client reads them, its password and its members.</summary>
        private class Room
        {
            public JSONClass Area;
            public string Password;
            // The entry term's length chosen (entry_duration_min), which the room's later terms are given.
            public double Minutes;
            public readonly List<string> Members = new List<string>();
            public readonly HashSet<string> PrizeTaken = new HashSet<string>();
        }

        private readonly List<Room> mRooms = new List<Room>();
        private readonly Dictionary<string, Room> mRoomOf = new Dictionary<string, Room>();
        private int mRoomsMade;

        /// <summary>
        /// The custom battle paths that depend on the rooms (called under the users' lock);
        /// gives an error status, or null when the data is answered.
        /// </summary>
        private string CustomBattle(string path, string me, JSONNode request, JSONNode data)
        {
            Room mine = null;
            // The user's room until its result term is over; then the user is in no room.
            if (me != null && mRoomOf.TryGetValue(me, out mine) && Over(mine)) { mine = null; }
            Room asked = FindRoom(request["custom_battle_id"].Value);
            switch (path)
            {
                case "/custombattle/create":
                    {
                        if (mine != null) { return "errors.custombattle.alreadyjoin"; }
                        double now = Now();
                        double minutes = request["entry_duration_min"].AsDouble;
                        double entryEnd = minutes > 0 ? now + minutes * 60000.0 : FAR_FUTURE;
                        var area = new JSONClass();
                        // A room's id is its number, which a search by number (digits only) types.
                        string id = (FIRST_ROOM + mRoomsMade++).ToString();
                        area["custom_battle_id"] = id;
                        area["area_id"] = id;
                        area["custom_battle_name"] = request["custom_battle_name"].Value;
                        area["area_name"] = request["custom_battle_name"].Value;
                        area["from_time"] = new JSONData(now - 1000);
                        area["to_time"] = new JSONData(FAR_FUTURE);
                        area["schedule"] = Schedule(now - 1000, entryEnd, minutes);
                        area["promoter_user"] = UserNode(me);
                        area["bet_battle_coin"].AsInt = request["bet_battle_coin"].AsInt;
                        area["exists_password"].AsBool = !string.IsNullOrEmpty(request["password"].Value);
                        area["tag"] = request["tag"].Value;
                        area["capacity_user_num"].AsInt = request["capacity_user_num"].AsInt;
                        area["need_user_num"].AsInt = NEED_USER_NUM;
                        area["deck_cost"].AsInt = request["deck_cost"].AsInt;
                        area["board_id_list"] = request["board_id_list"];
                        foreach (string type in new[] { "beatdown", "combination", "control", "deck" })
                        {
                            area["need_deck_type_" + type].AsBool = request["need_deck_type_" + type].AsBool;
                        }
                        var room = new Room { Area = area, Password = request["password"].Value, Minutes = minutes };
                        mRooms.Add(room);
                        Enter(room, me);
                        data["battle_coin_after"].AsDouble = data["battle_coin_before"].AsDouble - area["bet_battle_coin"].AsInt;
                    }
                    break;
                case "/custombattle/join":
                    if (asked == null) { return "errors.custombattle.nosuchid"; }
                    // Joined in its entry term only (a member, in the room since, is not counted twice).
                    if (Started(asked)) { return "errors.custombattle.entryoutofschedule"; }
                    if (mine != null) { return "errors.custombattle.alreadyjoin"; }
                    if (asked.Members.Count >= asked.Area["capacity_user_num"].AsInt) { return "errors.custombattle.alreadyfull"; }
                    if (!string.IsNullOrEmpty(asked.Password) && asked.Password != request["password"].Value) { return "errors.custombattle.invalidpassword"; }
                    Enter(asked, me);
                    data["battle_coin_after"].AsDouble = data["battle_coin_before"].AsDouble - asked.Area["bet_battle_coin"].AsInt;
                    break;
                case "/custombattle/info":
                    if (mine != null)
                    {
                        Put(mine.Area, data);
                        if (mine.Members[0] == me && !string.IsNullOrEmpty(mine.Password)) { data["password"] = mine.Password; }
                        Standing(mine, me, data);
                        data["ticker"] = Ticker(mine);
                        if (mine.PrizeTaken.Contains(me)) { data["prize"]["level"].AsInt = 0; }
                    }
                    else
                    {
                        // No room: the top offers to make or look for one, and no prize.
                        foreach (string key in new[] { "custom_battle_id", "area_id", "custom_battle_name", "area_name" }) { data[key] = string.Empty; }
                        data.Remove("schedule");
                        data["prize"]["level"].AsInt = 0;
                    }
                    break;
                case "/custombattle/searchid":
                    {
                        // The room made with that number, or none when no room has it.
                        var found = new JSONArray();
                        if (asked != null) { found.Add(Listed(asked, data["custom_battle"][0])); }
                        data["custom_battle"] = found;
                    }
                    break;
                case "/custombattle/searchdetail":
                case "/custombattle/recommend":
                    {
                        // The rooms made that can still be joined (in their entry term, not full, not the asker's; the
                        // file's rows only lend their shape); a search keeps those meeting its conditions.
                        var list = new JSONArray();
                        foreach (Room room in mRooms)
                        {
                            if (room == mine || Started(room) || room.Members.Count >= room.Area["capacity_user_num"].AsInt) { continue; }
                            JSONNode listed = Listed(room, data["custom_battle"][0]);
                            if (path == "/custombattle/recommend" || Meets(listed, request)) { list.Add(listed); }
                        }
                        data["custom_battle"] = list;
                    }
                    break;
                case "/custombattle/infoupdate":
                    if (asked == null) { return "errors.custombattle.nosuchid"; }
                    data["current_user_num"].AsInt = asked.Members.Count;
                    if (Started(asked))
                    {
                        // The room has started: its open message takes the members waiting in the entry term to the battle.
                        var open = new JSONClass();
                        open["type"] = "custom_battle";
                        open["status"] = "open";
                        open["title"] = "大會開始";
                        open["text"] = "「" + asked.Area["custom_battle_name"].Value + "」開始了。";
                        data["message"].Add(open);
                    }
                    break;
                case "/custombattle/tickerupdate":
                    if (asked != null) { data["ticker"] = Ticker(asked); }
                    break;
                case "/custombattle/report":
                    {
                        // The rooms the asker was in, with the asker's standing.
                        var rooms = new JSONArray();
                        foreach (Room room in mRooms)
                        {
                            if (!room.Members.Contains(me)) { continue; }
                            JSONNode listed = Listed(room, data["custom_battle"][0]);
                            Standing(room, me, listed);
                            rooms.Add(listed);
                        }
                        data["custom_battle"] = rooms;
                    }
                    break;
                case "/custombattle/reportdetail":
                    if (asked != null)
                    {
                        Put(asked.Area, data);
                        Standing(asked, me, data);
                    }
                    break;
                case "/custombattle/receiveprize":
                    // The prize of the asker's room, once: its gold is the user's from now on. None to
                    // open (no room, or taken): no gold, no message.
                    if (mine == null || !mine.PrizeTaken.Add(me))
                    {
                        data["gold_after"] = data["gold_before"];
                        data["prize"]["level_before"].AsInt = 0;
                        data["message"] = new JSONArray();
                    }
                    break;
                case "/custombattle/member":
                    if (asked != null)
                    {
                        var members = new JSONArray();
                        foreach (string member in asked.Members) { members.Add(UserNode(member)); }
                        data["member"] = members;
                    }
                    break;
                case "/custombattle/ranking":
                    if (asked != null) { data["ranking"] = Ranking(asked, data["ranking"][0]); }
                    break;
                case "/custombattle/start":
                    if (asked == null) { return "errors.custombattle.nosuchid"; }
                    if (asked.Members[0] != me) { return "errors.custombattle.notpromoter"; }
                    if (asked.Members.Count < asked.Area["need_user_num"].AsInt) { return "errors.custombattle.shortmember"; }
                    {
                        // The entry term ends now: the room is in its battle term.
                        double now = Now() - 1;
                        asked.Area["schedule"] = Schedule(asked.Area["schedule"][0]["from_time"].AsDouble, now, asked.Minutes);
                    }
                    break;
                case "/custombattle/cancel":
                    if (asked == null) { return "errors.custombattle.nosuchid"; }
                    if (!asked.Members.Contains(me)) { return "errors.custombattle.notjoin"; }
                    if (asked.Members[0] == me)
                    {
                        // The promoter's cancel ends the room for all.
                        foreach (string member in asked.Members) { mRoomOf.Remove(member); }
                        mRooms.Remove(asked);
                    }
                    else
                    {
                        asked.Members.Remove(me);
                        mRoomOf.Remove(me);
                        asked.Area["current_user_num"].AsInt = asked.Members.Count;
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// The room's members ranked by the room battles each has registered (/pvpbattle/regist of a battle
        /// started in the room): by points, then wins, then the order they entered; each over a copy of the template.
        /// </summary>
        private JSONArray Ranking(Room room, JSONNode template)
        {
            JSONNode rows = DataFile("pvpbattle/regist")["custom_battle"]["point_detail"];
            var entries = new List<JSONNode>();
            foreach (string member in room.Members)
            {
                JSONNode entry = JSON.Parse(template.ToString());
                Put((JSONClass)UserNode(member), entry);
                int plays = 0, wins = 0, streak = 0, points = 0;
                foreach (PvPBattle battle in mBattles.Values)
                {
                    string result;
                    if (battle.CustomBattleId != room.Area["custom_battle_id"].Value || !battle.Results.TryGetValue(member, out result)) { continue; }
                    plays++;
                    wins += result == "win" ? 1 : 0;
                    streak = result == "win" ? streak + 1 : 0;
                    foreach (JSONNode row in RoomPoints(rows, result, streak).Childs) { points += row["point"].AsInt; }
                }
                entry["play_cnt"].AsInt = plays;
                entry["win_cnt"].AsInt = wins;
                entry["continuous_win_cnt"].AsInt = streak;
                entry["point"].AsInt = points;
                entries.Add(entry);
            }
            var ranking = new JSONArray();
            foreach (JSONNode entry in entries.OrderByDescending(e => e["point"].AsInt).ThenByDescending(e => e["win_cnt"].AsInt))
            {
                entry["ranking"].AsInt = ranking.Count + 1;
                ranking.Add(entry);
            }
            return ranking;
        }

        /// <summary>The point rows a room battle's result earns: its own (win, lose, draw), and a win's streak bonus from the second win in a row.</summary>
        private static JSONArray RoomPoints(JSONNode rows, string result, int streak)
        {
            var earned = new JSONArray();
            foreach (JSONNode row in rows.Childs)
            {
                string type = row["type"].Value;
                if (type == result || result == "win" && type == "continuous_win_cnt" && streak > 1) { earned.Add(JSON.Parse(row.ToString())); }
            }
            return earned;
        }

        /// <summary>A room battle's data for its regist: the points the result earned, the user's wins and win streak in the room.</summary>
        private void RoomBattleResult(JSONNode custom, PvPBattle battle, string me, string result)
        {
            Room room = FindRoom(battle.CustomBattleId);
            JSONNode entry = room == null ? null : Find(Ranking(room, new JSONClass()), me);
            custom["point_detail"] = RoomPoints(custom["point_detail"], result, entry == null ? 0 : entry["continuous_win_cnt"].AsInt);
            foreach (string key in new[] { "win_cnt", "continuous_win_cnt", "point", "ranking" })
            {
                if (entry != null) { custom[key].AsInt = entry[key].AsInt; }
            }
        }

        /// <summary>The room's ranking: its top 3 and the user's own figures (its rank, points, wins, streak and plays) into node.</summary>
        private void Standing(Room room, string me, JSONNode node)
        {
            JSONArray ranking = Ranking(room, node["top_ranking"][0]), top = new JSONArray();
            for (int i = 0; i < Math.Min(3, ranking.Count); i++) { top.Add(ranking[i]); }
            node["top_ranking"] = top;
            JSONNode mine = Find(ranking, me);
            foreach (string key in new[] { "win_cnt", "continuous_win_cnt", "play_cnt", "point", "ranking" })
            {
                node[key].AsInt = mine == null ? 0 : mine[key].AsInt;
            }
        }

        private static JSONNode Find(JSONArray ranking, string user)
        {
            foreach (JSONNode entry in ranking.Childs)
            {
                if (entry["user_id"].Value == user) { return entry; }
            }
            return null;
        }

        /// <summary>The room's ticker: a line for each member's entry.</summary>
        private JSONArray Ticker(Room room)
        {
            var ticker = new JSONArray();
            foreach (string member in room.Members)
            {
                var line = new JSONClass();
                line["text"] = UserNode(member)["user_name"].Value + " 加入了大會";
                ticker.Add(line);
            }
            return ticker;
        }

        private Room FindRoom(string id)
        {
            foreach (Room room in mRooms)
            {
                if (room.Area["custom_battle_id"].Value == id) { return room; }
            }
            return null;
        }

        /// <summary>Whether the room's entry term is over (by its end or its promoter's start).</summary>
        private static bool Started(Room room)
        {
            return room.Area["schedule"][0]["to_time"].AsDouble < Now();
        }

        /// <summary>Whether the room's last term (its result term) is over.</summary>
        private static bool Over(Room room)
        {
            JSONNode schedule = room.Area["schedule"];
            return schedule[schedule.Count - 1]["to_time"].AsDouble < Now();
        }

        private void Enter(Room room, string user)
        {
            room.Members.Add(user);
            mRoomOf[user] = room;
            room.Area["current_user_num"].AsInt = room.Members.Count;
        }

        /// <summary>A room as a search lists it: a listed room of the file with the room's fields over it.</summary>
        private static JSONNode Listed(Room room, JSONNode template)
        {
            JSONNode listed = template is JSONClass ? JSON.Parse(template.ToString()) : new JSONClass();
            Put(room.Area, listed);
            return listed;
        }

        private static void Put(JSONClass area, JSONNode into)
        {
            foreach (var key in area.Keys) { into[key] = JSON.Parse(area[key].ToString()); }
        }

        /// <summary>Whether a listed room meets a detailed search's conditions (those the request gives).</summary>
        private static bool Meets(JSONNode room, JSONNode request)
        {
            if (request["name"] != null && room["custom_battle_name"].Value.IndexOf(request["name"].Value, StringComparison.Ordinal) < 0) { return false; }
            if (request["bet_battle_coin"] != null && request["bet_battle_coin"].AsBool != room["bet_battle_coin"].AsInt > 0) { return false; }
            if (request["tag"] != null && request["tag"].Value != room["tag"].Value) { return false; }
            if (request["is_bonus"].AsBool && !room["is_bonus"].AsBool) { return false; }
            int capacity = room["capacity_user_num"].AsInt;
            if (request["capacity_user_num_max"].AsInt > 0 && (capacity < request["capacity_user_num_min"].AsInt || capacity > request["capacity_user_num_max"].AsInt)) { return false; }
            int cost = room["deck_cost"].AsInt;
            if (request["deck_cost_max"].AsInt > 0 && (cost < request["deck_cost_min"].AsInt || cost > request["deck_cost_max"].AsInt)) { return false; }
            return true;
        }

        /// <summary>
        /// The entry term from its start to entryEnd, then the battle term, the totalization term and the
        /// result term: the battle and result terms as long as the entry term chosen (minutes), the
        /// totalization a fifth of it (a room without an entry term's length has no end).
        /// </summary>
        private static JSONArray Schedule(double from, double entryEnd, double minutes)
        {
            var schedule = new JSONArray();
            double length = minutes > 0 ? minutes * 60000.0 : FAR_FUTURE;
            double end = from;
            foreach (var term in new[] { Tuple.Create("entry", entryEnd - from), Tuple.Create("battle", length), Tuple.Create("totalization", length / 5), Tuple.Create("result", length) })
            {
                var node = new JSONClass();
                node["term"] = term.Item1;
                node["from_time"] = new JSONData(end);
                end = Math.Min(end + term.Item2, FAR_FUTURE);
                node["to_time"] = new JSONData(end);
                schedule.Add(node);
            }
            return schedule;
        }

        /// <summary>A user as a list of users shows one: the user data of member/getuserdata with the user's id, last login, battles and wins.</summary>
        private JSONNode UserNode(string user)
        {
            JSONNode data = DataFile("member/getuserdata");
            var node = new JSONClass();
            foreach (string key in new[] { "user_id", "user_uqid", "user_name", "user_comment", "rank", "leader_card" })
            {
                if (data[key] != null) { node[key] = data[key]; }
            }
            if (user != null) { node["user_id"] = user; node["user_uqid"] = UserUqid(user); }
            double login;
            if (user != null && mLastLogins.TryGetValue(user, out login)) { node["last_play_time"] = new JSONData(login); }
            Profile(user, node);
            BattlesWon(user, node);
            return node;
        }
    }
}
