// Stand-in for the game's server (not the real server's code): the PvP battles it paired, kept per
// battle: /pvpbattle/start records the battle (its type, start time, owner and opponent, the room of the
// Relay), /pvpbattle/regist each side's result, answered with it, its reward (the data file's case of
// the result; its gold is the user's from now on) and, for a class match or cup battle, that match's
// data (the point rows that the result earns, the promotion battle's progress with it: the user's class
// match status moved, Server.ClassMatch.cs; the cup's wins
// and win streak from the user's cup battles, as /cup/info answers them: Server.Rankings.cs; a colosseum battle's wins
// after it, from the user's colosseum battles, and the reward of the colosseum's list, battle/vsplayer's, whose wins a win
// reaches, given with the first regist of that side; a custom battle room's battle, its points, wins and win streak in the
// room, Server.CustomBattle.cs). /pvpbattle/deck answers the user's deck asked for, /pvpbattle/opponentdeck the opponent's. A user whose last battle is not registered on its side is
// told of it (/member/getuserdata's pvp_battle_no), and /pvpbattle/penaltycheck, /pvpbattle/check,
// /pvpbattle/penaltyexpiate and /pvpbattle/recovery answer from it: decided once the other side registered
// (owner_win, opponent_win, draw); unsettled while either side is still in its room; once both left it
// (the Relay saw their play sockets close), noplayer_nogame when no move was made, else
// noplayer_penalty for the one who left first and noplayer_nopenalty for the other. The one who left
// first registers its result with a penalty, whose cool time ends when the battle's time (15 minutes from
// its start) is over. Each user's battles and wins (battle_count, battle_won_count: /member/getuserdata's
// and those of a user answered as an opponent or a friend, Server.CustomBattle.cs's UserNode) are its PvP
// battles of every kind registered on its side and those it won (quests against the computer not counted).
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const double PVP_BATTLE_MS = 900000;

        private class PvPBattle
        {
            public string No, Type, Owner, Opponent, Room, CustomBattleId;
            public double Start;
            public readonly Dictionary<string, string> Results = new Dictionary<string, string>();
            public string Other(string me) { return me == Owner ? Opponent : Owner; }
        }

        private readonly Dictionary<string, PvPBattle> mBattles = new Dictionary<string, PvPBattle>();
        // Each user's last battle, and the end of the penalty of a user who left its battle first.
        private readonly Dictionary<string, string> mLastBattle = new Dictionary<string, string>();
        private readonly Dictionary<string, double> mPenalties = new Dictionary<string, double>();

        /// <summary>The user's last battle while its result on the user's side is not registered (or its penalty not over).</summary>
        private PvPBattle Unfinished(string me)
        {
            string no;
            PvPBattle battle;
            if (me == null || !mLastBattle.TryGetValue(me, out no) || !mBattles.TryGetValue(no, out battle)) { return null; }
            return !battle.Results.ContainsKey(me) || mPenalties.ContainsKey(me) ? battle : null;
        }

        /// <summary>The battle's state as /pvpbattle/check tells it to the user.</summary>
        private string CheckResult(PvPBattle battle, string me)
        {
            string theirs, mine;
            if (!battle.Results.TryGetValue(battle.Other(me), out theirs) && battle.Results.TryGetValue(me, out mine))
            {
                theirs = mine == "win" ? "lose" : mine == "lose" ? "win" : mine;
            }
            if (theirs != null)
            {
                // The other side's result: its win is the other's side winning; a draw sends none.
                string winner = theirs == "win" ? battle.Other(me) : theirs == "lose" ? me : null;
                return winner == null ? "draw" : winner == battle.Owner ? "owner_win" : "opponent_win";
            }
            List<string> gone = PvP.Gone(battle.Room);
            if (!gone.Contains(me) || !gone.Contains(battle.Other(me))) { return "unsettled"; }
            if (PvP.Moves(battle.Room) == 0) { return "noplayer_nogame"; }
            return gone[0] == me ? "noplayer_penalty" : "noplayer_nopenalty";
        }

        private static string PvPTypeOf(PvPBattle battle)
        {
            // The practice battles (friend, near, quick) have no type of their own here: a friend battle's.
            return battle.Type == "FD" || battle.Type == "FL" || battle.Type == "FN" || battle.Type == "QU" ? string.Empty : battle.Type;
        }

        /// <summary>The point rows that a result earns: its own (win, lose, draw), and a win's streak and rank gap bonuses.</summary>
        private static JSONArray Points(JSONNode rows, string result)
        {
            var earned = new JSONArray();
            foreach (JSONNode row in rows.Childs)
            {
                string type = row["type"].Value;
                if (type == result || result == "win" && type != "lose" && type != "draw") { earned.Add(JSON.Parse(row.ToString())); }
            }
            return earned;
        }

        /// <summary>A class match battle's data: after it, the points it earned added, the streak and the promotion battle's progress with the result.</summary>
        private static void ClassMatchResult(JSONNode match, string result)
        {
            match["point_detail"] = Points(match["point_detail"], result);
            JSONNode after = JSON.Parse(match["before"].ToString());
            foreach (JSONNode row in match["point_detail"].Childs) { after["class_point"].AsInt += row["point"].AsInt; }
            after["continuous_win_cnt"].AsInt = result == "win" ? after["continuous_win_cnt"].AsInt + 1 : 0;
            after["combo"].AsInt = result == "win" ? after["combo"].AsInt + 1 : 0;
            JSONNode progress = after["promotion_battle"]["progress"];
            for (int i = 0; i < progress.Count; i++)
            {
                if (progress[i].Value == string.Empty) { progress[i] = result; break; }
            }
            match["after"] = after;
        }

        /// <summary>A cup battle's data: the points the result earned, the user's cup wins and win streak.</summary>
        private void CupResult(JSONNode cup, string me, string result)
        {
            cup["point_detail"] = Points(cup["point_detail"], result);
            JSONNode record = Record(me, "CP");
            cup["win_cnt"] = record["win_cnt"];
            cup["continuous_win_cnt"] = record["continuous_win_cnt"];
        }

        /// <summary>
        /// A colosseum battle's data: the user's colosseum wins after it and, when this first regist of the
        /// user's win reaches the wins a reward of the colosseum's list needs (need_win_cnt), that reward, added to what the user has.
        /// </summary>
        private void ColosseumResult(JSONNode data, string me, string result, bool first)
        {
            JSONNode colosseum = new JSONClass();
            colosseum["win_cnt"] = Record(me, "CS")["win_cnt"];
            foreach (JSONNode area in DataFile("battle/vsplayer")["event"].Childs)
            {
                if (area["colosseum_id"] == null) { continue; }
                colosseum["colosseum_id"] = area["colosseum_id"].Value;
                foreach (JSONNode reward in area["reward"].Childs)
                {
                    if (!first || result != "win" || reward["need_win_cnt"].AsInt != colosseum["win_cnt"].AsInt) { continue; }
                    colosseum["reward"] = JSON.Parse(reward.ToString());
                    string currency = reward["reward_type"].Value.ToLower();
                    if (data[currency + "_before"] == null) { data[currency + "_before"].AsDouble = Has(me, currency); data[currency + "_after"].AsDouble = Has(me, currency); }
                    data[currency + "_after"].AsDouble += reward["amount"].AsDouble;
                }
            }
            data["colosseum"] = colosseum;
        }

        /// <summary>Puts the user's battles and wins (battle_count, battle_won_count) over a user node: its PvP battles of every kind registered on its side.</summary>
        private void BattlesWon(string user, JSONNode node)
        {
            int played = 0, won = 0;
            foreach (PvPBattle battle in mBattles.Values)
            {
                string mine;
                if (user == null || !battle.Results.TryGetValue(user, out mine)) { continue; }
                played++;
                won += mine == "win" ? 1 : 0;
            }
            node["battle_count"] = new JSONData(played);
            node["battle_won_count"] = new JSONData(won);
        }

        /// <summary>The PvP battles' paths; gives the error status the server answers instead, or null.</summary>
        private string PvPBattles(string path, string me, JSONNode request, JSONNode data)
        {
            PvPBattle battle = Unfinished(me);
            switch (path)
            {
                case "/member/getuserdata":
                    if (battle != null) { data["pvp_battle_no"] = battle.No; }
                    BattlesWon(me, data);
                    break;
                case "/pvpbattle/start":
                    {
                        var started = new PvPBattle { No = data["pvp_battle_no"].Value, Type = request["pvp_type"].Value, Owner = me, Opponent = request["opponent_user_id"].Value, Room = request["roomid"].Value, CustomBattleId = request["custom_battle_id"].Value, Start = Now() };
                        mBattles[started.No] = started;
                        mLastBattle[started.Owner] = started.No;
                        mLastBattle[started.Opponent] = started.No;
                    }
                    break;
                case "/pvpbattle/regist":
                    {
                        PvPBattle registered;
                        if (!mBattles.TryGetValue(request["pvp_battle_no"].Value, out registered)) { break; }
                        bool penalty = CheckResult(registered, me) == "noplayer_penalty";
                        bool first = !registered.Results.ContainsKey(me);
                        registered.Results[me] = request["result"].Value;
                        if (penalty)
                        {
                            mPenalties[me] = registered.Start + PVP_BATTLE_MS;
                            data["status"] = "penalty";
                            data["pvp_type"] = PvPTypeOf(registered);
                            data["to_time"] = new JSONData(mPenalties[me]);
                            break;
                        }
                        string result = request["result"].Value;
                        data["status"] = result;
                        data["pvp_type"] = PvPTypeOf(registered);
                        foreach (JSONNode reward in data["reward"].Childs)
                        {
                            if (reward["reward_type"].Value != "gold") { continue; }
                            data["gold_before"].AsDouble = Has(me, "gold");
                            data["gold_after"].AsDouble = Has(me, "gold") + reward["amount"].AsDouble;
                        }
                        if (registered.Type == "CM") { ClassMatchRegist(me, data["class_match"], result); } else { data.Remove("class_match"); }
                        if (registered.Type == "CP") { CupResult(data["cup"], me, result); } else { data.Remove("cup"); }
                        if (registered.Type == "CS") { ColosseumResult(data, me, result, first); }
                        if (registered.Type == "CB") { RoomBattleResult(data["custom_battle"], registered, me, result); } else { data.Remove("custom_battle"); }
                    }
                    break;
                case "/classmatch/info":
                    ClassMatchInfo(me, data);
                    break;
                case "/pvpbattle/deck":
                case "/pvpbattle/opponentdeck":
                    {
                        // The user's (or the opponent's) deck of the number and type asked, with its cards of the box.
                        string user = path == "/pvpbattle/deck" ? me : request["opponent_user_id"].Value;
                        JSONNode deck = Deck(user, request["deck_type"] != null ? request["deck_type"].Value : NORMAL_DECK, request[path == "/pvpbattle/deck" ? "deck_no" : "opponent_deck_no"].Value);
                        var cards = new JSONArray();
                        foreach (JSONNode uqid in deck["card_uqid"].Childs)
                        {
                            JSONNode card = BoxCard(uqid.Value, user);
                            if (card != null) { cards.Add(card); }
                        }
                        foreach (var key in ((JSONClass)deck).Keys) { data[key] = JSON.Parse(deck[key].ToString()); }
                        data["card"] = cards;
                    }
                    break;
                case "/pvpbattle/penaltycheck":
                    {
                        if (battle == null) { return "errors.pvpbattle.nopenalty"; }
                        double end;
                        bool penalty = mPenalties.TryGetValue(me, out end);
                        data["pvp_battle_no"] = battle.No;
                        data["status"] = penalty ? "penalty" : "none";
                        data["pvp_type"] = PvPTypeOf(battle);
                        data["opponent_user_id"] = battle.Other(me);
                        data["to_time"] = new JSONData(penalty ? end : 0);
                        data["penalty_time"] = new JSONData(penalty ? Math.Max(0, (end - Now()) / 1000) : 0);
                    }
                    break;
                case "/pvpbattle/penaltyexpiate":
                    {
                        double end;
                        if (battle == null || !mPenalties.TryGetValue(me, out end)) { return "errors.pvpbattle.nopenalty"; }
                        if (Now() < end) { return "errors.pvpbattle.notyetabsolve"; }
                        mPenalties.Remove(me);
                        data["pvp_battle_no"] = battle.No;
                        data["pvp_type"] = PvPTypeOf(battle);
                        data["result"] = battle.Results[me];
                        data["status"] = battle.Results[me];
                    }
                    break;
                case "/pvpbattle/check":
                    {
                        PvPBattle asked;
                        if (!mBattles.TryGetValue(request["pvp_battle_no"].Value, out asked)) { break; }
                        data["result"] = CheckResult(asked, me);
                        data["pvp_type"] = PvPTypeOf(asked);
                        data["start_time"] = new JSONData(asked.Start);
                        data["owner_user_id"] = asked.Owner;
                        data["opponent_user_id"] = asked.Opponent;
                    }
                    break;
                case "/pvpbattle/recovery":
                    {
                        // The last battle the owner started against the opponent.
                        string no;
                        PvPBattle paired;
                        if (!mLastBattle.TryGetValue(request["owner_user_id"].Value, out no) || !mBattles.TryGetValue(no, out paired) || paired.Owner != request["owner_user_id"].Value || paired.Opponent != request["opponent_user_id"].Value)
                        {
                            return "errors.pvpbattle.nosuchgame";
                        }
                        data["pvp_battle_no"] = paired.No;
                    }
                    break;
            }
            return null;
        }
    }
}
