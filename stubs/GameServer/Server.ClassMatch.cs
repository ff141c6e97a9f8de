// Stand-in for the game's server (not the real server's code): each user's class match status (the
// fields a class match's "before" names), first classmatch/info's; /classmatch/info answers it, and a
// class match's /pvpbattle/regist answers it as "before" and moves it to its "after": the points this
// battle earned and the promotion series' progress. A series won moves the class up one, as
// ClassMatchId orders the classes (its name CommonDefinition's); a series lost ends it; the points
// reaching the next class's start a series (of classmatch/info's size). At DI_0 the battles are ranking
// battles: no series, the class rank among the users at DI_0 by their points.
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private readonly Dictionary<string, JSONNode> mClassMatch = new Dictionary<string, JSONNode>();

        /// <summary>A test's own call: puts the user in the class (no promotion series); gives the status the user had.</summary>
        public JSONNode PutInClass(string user, ClassMatchId classId)
        {
            lock (mUsers)
            {
                JSONNode had = ClassStatus(user), status = JSON.Parse(had.ToString());
                InClass(status, classId);
                status.Remove("promotion_battle");
                mClassMatch[user] = status;
                return had;
            }
        }

        /// <summary>A test's own call: puts the user's status back as PutInClass gave it.</summary>
        public void PutInClass(string user, JSONNode status)
        {
            lock (mUsers) { mClassMatch[user] = JSON.Parse(status.ToString()); }
        }

        /// <summary>The status's class: its id, name (CommonDefinition's) and rank id.</summary>
        private static void InClass(JSONNode status, ClassMatchId classId)
        {
            status["class_id"] = classId.ToString().ToLower();
            status["class_name"] = CommonDefinition.GetClassName(classId);
            status["class_rank_id"] = classId.ToString().ToLower().Replace("_", string.Empty);
        }

        private static ClassMatchId ClassOf(string classId)
        {
            ClassMatchId id;
            return Enum.TryParse(classId.ToUpper(), out id) ? id : ClassMatchId.UNKNOWN;
        }

        /// <summary>The user's status (a copy): kept, else classmatch/info's; at DI_0 with its class rank.</summary>
        private JSONNode ClassStatus(string me)
        {
            JSONNode kept;
            var status = new JSONClass();
            if (mClassMatch.TryGetValue(me ?? string.Empty, out kept)) { status = (JSONClass)JSON.Parse(kept.ToString()); }
            else
            {
                JSONNode info = DataFile("classmatch/info");
                foreach (string key in DataFile("pvpbattle/regist")["class_match"]["before"].Keys)
                {
                    if (info[key] != null) { status[key] = JSON.Parse(info[key].ToString()); }
                }
            }
            if (ClassOf(status["class_id"].Value) != ClassMatchId.DI_0) { return status; }
            // The top class: no next one.
            status.Remove("next_class_from_point");
            int rank = 1;
            foreach (var other in mClassMatch)
            {
                if (other.Key != me && ClassOf(other.Value["class_id"].Value) == ClassMatchId.DI_0 && other.Value["class_point"].AsInt > status["class_point"].AsInt) { rank++; }
            }
            status["class_rank"].AsInt = rank;
            return status;
        }

        /// <summary>/classmatch/info: the user's status over the data file's (a field the status has not, none).</summary>
        private void ClassMatchInfo(string me, JSONNode data)
        {
            JSONNode status = ClassStatus(me);
            foreach (string key in DataFile("pvpbattle/regist")["class_match"]["before"].Keys)
            {
                if (status[key] == null) { data.Remove(key); } else { data[key] = JSON.Parse(status[key].ToString()); }
            }
            data["exists_promotion_battle"] = new JSONData(status["promotion_battle"] != null);
            // Outside a series: one without progress (the class match's screens read one).
            if (status["promotion_battle"] == null) { data["promotion_battle"] = new JSONClass(); }
        }

        /// <summary>A class match's regist: before, the user's status; after, it moved by the result, the user's from now on.</summary>
        private void ClassMatchRegist(string me, JSONNode match, string result)
        {
            JSONNode before = ClassStatus(me);
            match["before"] = before;
            ClassMatchResult(match, result);
            JSONNode after = match["after"], series = after["promotion_battle"];
            ClassMatchId id = ClassOf(after["class_id"].Value);
            if (series != null)
            {
                int wins = 0, losses = 0;
                foreach (JSONNode one in series["progress"].Childs) { wins += one.Value == "win" ? 1 : 0; losses += one.Value == "lose" ? 1 : 0; }
                if (wins >= series["need_win_cnt"].AsInt)
                {
                    // The next class: its points start where this one's next class started, as wide.
                    id++;
                    int from = after["next_class_from_point"].AsInt;
                    after["next_class_from_point"].AsInt = from + from - after["class_from_point"].AsInt;
                    after["class_from_point"].AsInt = from;
                    InClass(after, id);
                    if (id > ClassOf(after["curr_highest_class_id"].Value))
                    {
                        after["curr_highest_class_id"] = after["class_id"].Value;
                        after["curr_highest_class_name"] = after["class_name"].Value;
                    }
                }
                if (wins >= series["need_win_cnt"].AsInt || losses > series["battle_cnt"].AsInt - series["need_win_cnt"].AsInt) { after.Remove("promotion_battle"); }
            }
            else if (id != ClassMatchId.DI_0 && before["class_point"].AsInt < after["next_class_from_point"].AsInt && after["class_point"].AsInt >= after["next_class_from_point"].AsInt)
            {
                JSONNode size = DataFile("classmatch/info")["promotion_battle"];
                var progress = new JSONArray();
                for (int i = 0; i < size["battle_cnt"].AsInt; i++) { progress.Add(new JSONData(string.Empty)); }
                after["promotion_battle"] = new JSONClass { { "battle_cnt", size["battle_cnt"] }, { "need_win_cnt", size["need_win_cnt"] }, { "progress", progress } };
            }
            mClassMatch[me] = after;
            match["after"] = ClassStatus(me);
        }
    }
}
