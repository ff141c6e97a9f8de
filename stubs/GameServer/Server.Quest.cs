// Stand-in for the game's server (not the real server's code), each user's quest progress: /battle/start
// keeps the stage the user plays (its stage_id) and /battle/regist with the result "clear" keeps that stage
// cleared. The stages of /battle/quest's areas, /battle/vscpu's areas (the tower's floors too) and
// /battle/towerdetail's floors read "cleared" once the asker cleared them, the stage after a cleared one
// (its stage_no + 1) "new" where the data file locks it, and an area all of whose stages are cleared
// "cleared". The tower's floors count the asker's friends (Server.Friends.cs) who cleared them
// (cleared_friend_count), /tower/friend lists those of the floor asked, and /tower/ranking ranks the data
// file's users and the users who cleared floors of that season by the floors cleared (cleared_floor),
// my_ranking the asker's place (-1: not in it). A clear's /battle/progress and /battle/regist answer the
// stage played's own reward (its "reward" in battle/quest, battle/vscpu or battle/towerdetail), its gold
// added to the kept gold; a loss none. Kept with the users' state (Server.State.cs).
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The paths of the quests' progress (called under the users' lock).</summary>
        private void Quests(string path, string me, JSONNode request, JSONNode data)
        {
            if (me == null) { return; }
            switch (path)
            {
                case "/battle/start":
                    mStagePlayed[me] = request["stage_id"].Value;
                    break;
                case "/battle/progress":
                case "/battle/regist":
                    {
                        string stage;
                        mStagePlayed.TryGetValue(me, out stage);
                        bool clear = request["result"].Value == "clear";
                        if (path == "/battle/regist" && clear && !string.IsNullOrEmpty(stage)) { mStagesCleared.Add(me + " " + stage); }
                        // The stage's own reward on its clear (the result screen shows the progress's), none on a loss.
                        JSONNode played = Stage(stage);
                        JSONNode reward = clear && played != null ? played["reward"] : null;
                        int gold = reward != null && reward["reward_type"].Value == "gold" ? reward["amount"].AsInt : 0;
                        if (path == "/battle/progress")
                        {
                            data["reward"]["gold"].AsInt = gold;
                            data["total_reward"]["gold"].AsInt = gold;
                            break;
                        }
                        data["reward"] = new JSONArray();
                        if (reward != null) { data["reward"].Add(Copy(reward)); }
                        data["gold_after"].AsDouble = data["gold_before"].AsDouble + gold;
                    }
                    break;
                case "/battle/quest":
                    foreach (JSONNode area in data["area"].Childs) { Progress(area, me); }
                    break;
                case "/battle/vscpu":
                    foreach (JSONNode world in data["event"].Childs)
                    {
                        foreach (JSONNode area in world["area"].Childs) { Progress(area, me); }
                    }
                    break;
                case "/battle/towerdetail":
                    Progress(data, me);
                    break;
                case "/tower/friend":
                    {
                        var friends = new JSONArray();
                        foreach (string friend in ClearedBy(request["stage_id"].Value).Where(user => mFriends.Contains(me + " " + user)))
                        {
                            JSONNode entry = Copy(data["friend"][0]);
                            AsUser(entry, friend, me);
                            friends.Add(entry);
                        }
                        data["friend"] = friends;
                    }
                    break;
                case "/tower/ranking":
                    {
                        JSONNode file = data["ranking"];
                        var rows = file.Childs.Where(row => KnownUser(row["user_id"].Value) == null).Select(row => Copy(row)).ToList();
                        foreach (string user in mUsers)
                        {
                            int floors = TowerFloors(request["tower_season"].Value).Count(floor => mStagesCleared.Contains(user + " " + floor));
                            if (floors == 0) { continue; }
                            JSONNode row = Copy(file[0]);
                            AsUser(row, user, me);
                            row.Remove("point");
                            row["cleared_floor"].AsInt = floors;
                            rows.Add(row);
                        }
                        var ranking = new JSONArray();
                        data["my_ranking"].AsInt = -1;
                        foreach (JSONNode row in rows.OrderByDescending(row => row["cleared_floor"].AsInt))
                        {
                            row["ranking"].AsInt = ranking.Count + 1;
                            if (row["user_id"].Value == me) { data["my_ranking"].AsInt = ranking.Count + 1; }
                            ranking.Add(row);
                        }
                        data["ranking"] = ranking;
                    }
                    break;
            }
        }

        /// <summary>An area's stages as the user left them (see the header), a tower's floors with their friends' clears counted.</summary>
        private void Progress(JSONNode area, string me)
        {
            var cleared = new HashSet<int>();
            foreach (JSONNode stage in area["stage"].Childs)
            {
                if (mStagesCleared.Contains(me + " " + stage["stage_id"].Value)) { cleared.Add(stage["stage_no"].AsInt); }
            }
            foreach (JSONNode stage in area["stage"].Childs)
            {
                if (cleared.Contains(stage["stage_no"].AsInt)) { stage["flag"] = "cleared"; }
                else if (cleared.Contains(stage["stage_no"].AsInt - 1) && stage["flag"].Value == "locked") { stage["flag"] = "new"; }
                if (area["tower_season"] != null) { stage["cleared_friend_count"].AsInt = ClearedBy(stage["stage_id"].Value).Count(user => mFriends.Contains(me + " " + user)); }
            }
            if (area["stage"].Count > 0 && cleared.Count == area["stage"].Count) { area["flag"] = "cleared"; }
        }

        /// <summary>The stage of that id as battle/quest, battle/vscpu and battle/towerdetail give it, null if none.</summary>
        private JSONNode Stage(string id)
        {
            var areas = DataFile("battle/quest")["area"].Childs.Concat(DataFile("battle/vscpu")["event"].Childs.SelectMany(world => world["area"].Childs)).Concat(new[] { DataFile("battle/towerdetail") });
            return areas.SelectMany(area => area["stage"].Childs).FirstOrDefault(stage => stage["stage_id"].Value == id);
        }

        /// <summary>The users who cleared that stage.</summary>
        private IEnumerable<string> ClearedBy(string stage)
        {
            return mUsers.Where(user => mStagesCleared.Contains(user + " " + stage));
        }

        /// <summary>The stage ids of the tower's floors of that season (battle/vscpu's tower areas).</summary>
        private IEnumerable<string> TowerFloors(string season)
        {
            return DataFile("battle/vscpu")["event"].Childs.SelectMany(world => world["area"].Childs)
                .Where(area => area["tower_season"].Value == season).SelectMany(area => area["stage"].Childs).Select(stage => stage["stage_id"].Value);
        }
    }
}
