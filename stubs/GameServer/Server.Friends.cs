// Stand-in for the game's server (not the real server's code), its friendships: each device has a
// player id (user_uqid: its user id three times, 12 digits; the data file's own user keeps the
// file's); /friend/confirm and /pvpbattle/opponent find a user by it (or by its user id),
// /friend/apply keeps a request to that user (refused for the asker itself and for a friend already),
// /friend/requestlist lists the requests to the asker, /friend/agree makes both friends (a friend
// counted once), /friend/disagree drops the request and /friend/delete the friendship; /friend/list
// and /pvpbattle/friend list the asker's friends (a user who has made or deleted none gets the data
// files' lists as they stand, whose friends stay the user's until deleted; after the last delete the
// list is empty). /friend/apply also keeps a request to a user of battle/helper's lists (by its user id,
// answered with its name and rank). An id that no user has gets the status errors.uqid.invalid (but
// /pvpbattle/opponent asked by user id, as the battle asks for its opponent, gets the file's opponent).
// Each user is answered in the shape of the path's own data file, with its last login (its last
// /auth/session); the request list holds only the requests kept. The friendships are kept with the
// users' state (Server.State.cs).
using System.Collections.Generic;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string FRIEND_REQUEST_PREFIX = "fr";

        // Friendships as "user friend", both ways; requests by their number: {from, to, time}.
        private readonly HashSet<string> mFriends = new HashSet<string>();
        private readonly Dictionary<string, string[]> mFriendRequests = new Dictionary<string, string[]>();
        private int mFriendRequestsMade;
        // The users whose friends are their own (made or deleted one), and each user's last session (Unix ms).
        private readonly HashSet<string> mOwnFriends = new HashSet<string>();
        private readonly Dictionary<string, double> mLastLogins = new Dictionary<string, double>();

        /// <summary>
        /// The paths that depend on the users' friendships (called under the users' lock); gives the
        /// error status the server answers instead, or null.
        /// </summary>
        private string Friends(string path, string me, JSONNode request, JSONNode data)
        {
            switch (path)
            {
                case "/member/getuserdata":
                    if (me != null) { data["user_uqid"] = UserUqid(me); }
                    if (mOwnFriends.Contains(me ?? string.Empty)) { data["curr_friend"].AsInt = FriendsOf(me).Count; }
                    break;
                case "/friend/confirm":
                case "/pvpbattle/opponent":
                    {
                        string other = KnownUser(request["user_uqid"].Value) ?? KnownUser(request["user_id"].Value);
                        if (other != null) { AsUser(data, other, me); }
                        else if (request["user_uqid"] != null) { return "errors.uqid.invalid"; }
                    }
                    break;
                case "/friend/apply":
                    {
                        // A quest helper (battle/helper's user, offered after the quest) is asked by its user id too.
                        JSONNode helper = Helper(request["user_id"].Value);
                        string other = KnownUser(request["user_uqid"].Value) ?? KnownUser(request["user_id"].Value) ?? (helper == null ? null : helper["user_id"].Value);
                        if (other == null) { return "errors.uqid.invalid"; }
                        if (me == null) { break; }
                        if (other == me) { return "errors.friend.cannotfriendyourself"; }
                        if (mFriends.Contains(me + " " + other)) { return "errors.friend.alreadyfriend"; }
                        mFriendRequests[FRIEND_REQUEST_PREFIX + (++mFriendRequestsMade)] = new[] { me, other, Now().ToString() };
                        AsUser(data, other, me);
                        if (helper != null && KnownUser(other) == null) { foreach (string key in new[] { "user_name", "rank" }) { data[key] = helper[key]; } }
                    }
                    break;
                case "/friend/requestlist":
                    {
                        var requests = new JSONArray();
                        foreach (var kept in mFriendRequests)
                        {
                            if (kept.Value[1] != me) { continue; }
                            JSONNode entry = Copy(data["request"][0]);
                            AsUser(entry, kept.Value[0], me);
                            entry["friend_request_no"] = kept.Key;
                            entry["regist_time"] = new JSONData(double.Parse(kept.Value[2]));
                            requests.Add(entry);
                        }
                        data["request"] = requests;
                    }
                    break;
                case "/friend/agree":
                case "/friend/disagree":
                    {
                        string[] kept;
                        if (!mFriendRequests.TryGetValue(request["friend_request_no"].Value, out kept) || kept[1] != me) { break; }
                        mFriendRequests.Remove(request["friend_request_no"].Value);
                        if (path == "/friend/agree")
                        {
                            OwnFriends(me);
                            OwnFriends(kept[0]);
                            int before = FriendsOf(me).Count;
                            mFriends.Add(me + " " + kept[0]);
                            mFriends.Add(kept[0] + " " + me);
                            data["curr_friend_before"].AsInt = before;
                            data["curr_friend_after"].AsInt = FriendsOf(me).Count;
                        }
                        AsUser(data, kept[0], me);
                    }
                    break;
                case "/friend/delete":
                    {
                        // A friend of the data file's list leaves a user who had only those with none.
                        string other = request["user_id"].Value;
                        if (me == null) { break; }
                        OwnFriends(me);
                        if (!mFriends.Contains(me + " " + other)) { break; }
                        int before = FriendsOf(me).Count;
                        mFriends.Remove(me + " " + other);
                        mFriends.Remove(other + " " + me);
                        data["curr_friend_before"].AsInt = before;
                        data["curr_friend_after"].AsInt = before - 1;
                    }
                    break;
                case "/friend/list":
                case "/pvpbattle/friend":
                    {
                        string key = path == "/friend/list" ? "friend" : "opponent";
                        if (!mOwnFriends.Contains(me ?? string.Empty)) { break; }
                        List<string> friends = FriendsOf(me);
                        var list = new JSONArray();
                        foreach (string friend in friends)
                        {
                            // A friend of the data file's list stays as the file gives it.
                            JSONNode entry = null;
                            foreach (JSONNode listed in data[key].Childs) { if (KnownUser(friend) == null && listed["user_id"].Value == friend) { entry = listed; } }
                            if (entry == null) { AsUser(entry = Copy(data[key][0]), friend, me); }
                            list.Add(entry);
                        }
                        data[key] = list;
                        if (path == "/friend/list") { data["curr_friend"].AsInt = friends.Count; }
                    }
                    break;
            }
            return null;
        }

        /// <summary>A user's player id: the data file's for its own user, else the user id three times (12 digits).</summary>
        private string UserUqid(string user)
        {
            JSONNode file = DataFile("member/getuserdata");
            return user == file["user_id"].Value ? file["user_uqid"].Value : user + user + user;
        }

        /// <summary>The device's user with that player id or user id, or null.</summary>
        private string KnownUser(string id)
        {
            if (string.IsNullOrEmpty(id)) { return null; }
            foreach (string user in mUsers)
            {
                if (user == id || UserUqid(user) == id) { return user; }
            }
            return null;
        }

        /// <summary>The user of battle/helper's lists with that user id, or null.</summary>
        private JSONNode Helper(string id)
        {
            foreach (JSONNode tribe in DataFile("battle/helper")["helper_list"].Childs)
            {
                foreach (JSONNode helper in tribe.Childs) { if (helper["user_id"].Value == id) { return helper; } }
            }
            return null;
        }

        /// <summary>The user's friends are its own from now on: the data file's friends first.</summary>
        private void OwnFriends(string user)
        {
            if (!mOwnFriends.Add(user)) { return; }
            foreach (JSONNode listed in DataFile("friend/list")["friend"].Childs) { mFriends.Add(user + " " + listed["user_id"].Value); }
        }

        /// <summary>The user's friends.</summary>
        private List<string> FriendsOf(string user)
        {
            var friends = new List<string>();
            foreach (string pair in mFriends)
            {
                if (user != null && pair.StartsWith(user + " ", System.StringComparison.Ordinal)) { friends.Add(pair.Substring(user.Length + 1)); }
            }
            return friends;
        }

        /// <summary>Puts that user (as UserNode gives it) over a file's user entry, and whether it is the asker's friend.</summary>
        private void AsUser(JSONNode entry, string user, string me)
        {
            JSONNode node = UserNode(user);
            foreach (var key in ((JSONClass)node).Keys) { entry[key] = node[key]; }
            entry["is_friend"].AsBool = me != null && mFriends.Contains(me + " " + user);
        }

        private static JSONNode Copy(JSONNode node)
        {
            return node is JSONClass ? JSON.Parse(node.ToString()) : new JSONClass();
        }
    }
}
