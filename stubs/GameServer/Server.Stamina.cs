// Stand-in for the game's server (not the real server's code), each user's stamina: kept with the user's currencies
// (Server.State.cs: "user stamina" and "user first_recovery_time", first as member/getuserdata gives them), one point
// recovered at first_recovery_time and one each recovery_speed seconds after it, up to max_stamina. /battle/start takes
// the stage's cost (its "stamina" in battle/quest or battle/vscpu: stamina_before and stamina_after; a cost above what
// is left refused with the game's errors.battlestart.shortstamina), /vc/recovery fills it to max_stamina (its VC spend
// is Server.CardBox.cs's; refused at max_stamina with errors.recovery.staminaalreadymax), and member/getuserdata
// answers what is left (curr_stamina) and the time of its next point (first_recovery_time; 0 when full).
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string STAMINA = "stamina";
        private const string RECOVERY_TIME = "first_recovery_time";

        /// <summary>The stamina's paths (called under the users' lock, after the VC items' answer): the status of a refusal, or null.</summary>
        private string Stamina(string path, string me, JSONNode request, JSONNode data)
        {
            if (me == null || (path != "/battle/start" && path != "/vc/recovery" && path != "/member/getuserdata")) { return null; }
            JSONNode user = DataFile("member/getuserdata");
            int left = StaminaNow(me, user);
            switch (path)
            {
                case "/battle/start":
                    {
                        JSONNode stage = Stage(request["stage_id"].Value);
                        int cost = stage != null ? stage[STAMINA].AsInt : 0;
                        if (cost > left) { return "errors.battlestart.shortstamina"; }
                        // From full, the first point comes back recovery_speed seconds from now.
                        if (left >= user["max_stamina"].AsInt && cost > 0) { mWallets[me + " " + RECOVERY_TIME] = Now() + user["recovery_speed"].AsDouble * 1000; }
                        mWallets[me + " " + STAMINA] = left - cost;
                        data["stamina_before"].AsInt = left;
                        data["stamina_after"].AsInt = left - cost;
                    }
                    break;
                case "/vc/recovery":
                    if (left >= user["max_stamina"].AsInt) { return "errors.recovery.staminaalreadymax"; }
                    // A VC spend that can't be paid is refused after this (Server.State.cs): nothing filled.
                    if (data["vc_after"].AsDouble < 0) { break; }
                    mWallets[me + " " + STAMINA] = user["max_stamina"].AsInt;
                    data["stamina_before"].AsInt = left;
                    data["stamina_after"].AsInt = user["max_stamina"].AsInt;
                    break;
                case "/member/getuserdata":
                    data["curr_stamina"].AsInt = left;
                    data[RECOVERY_TIME] = new JSONData(left >= user["max_stamina"].AsInt ? 0 : mWallets[me + " " + RECOVERY_TIME]);
                    break;
            }
            return null;
        }

        /// <summary>The user's stamina now, the points recovered since it was kept added (and kept, with the time of the next one).</summary>
        private int StaminaNow(string me, JSONNode user)
        {
            double stamina, next;
            if (!mWallets.TryGetValue(me + " " + STAMINA, out stamina)) { stamina = user["curr_stamina"].AsDouble; }
            if (!mWallets.TryGetValue(me + " " + RECOVERY_TIME, out next)) { next = user[RECOVERY_TIME].AsDouble; }
            double speed = user["recovery_speed"].AsDouble * 1000;
            while (stamina < user["max_stamina"].AsDouble && speed > 0 && Now() >= next)
            {
                stamina++;
                next += speed;
            }
            mWallets[me + " " + STAMINA] = stamina;
            mWallets[me + " " + RECOVERY_TIME] = next;
            return (int)stamina;
        }
    }
}
