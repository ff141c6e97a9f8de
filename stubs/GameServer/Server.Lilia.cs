// Stand-in for the game's server (not the real server's code): Lilia's navigation, kept per user. A new
// member (REVERSID_NEW_PLAYER=1) is navigated: its lilia_status, one character a step (LiliaStatusBit 1-6:
// 0 to do, 1 shown, 2 done), starts all to do; the prepared account has none. Each reply that tells the
// user's data tells it. /member/liliaprogress sets the step asked to the value sent; a step is done as the
// user does it, once its first play is over: a gacha drawn (lilia_1), a quick PvP battle (lilia_2), a CPU
// battle cleared (lilia_3), a card powered up (lilia_4), a colosseum battle (lilia_5), the class match
// entered (the game's own liliaprogress, lilia_6). A step done gives Lilia's message (member/liliaprogress's,
// as the reply's message or, for the others, a campaign of its type) and its VC.
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        private const string LILIA_STEPS = "000000";
        private readonly Dictionary<string, string> mLilia = new Dictionary<string, string>();

        private void Lilia(string path, string me, JSONNode request, JSONNode data)
        {
            if (path == "/auth/uuid" && data["is_new_member"].AsBool) { mLilia[data["user_id"].Value] = LILIA_STEPS; }
            string status;
            if (me == null || !mLilia.TryGetValue(me, out status)) { return; }
            FirstPlayStatus playing;
            bool firstPlay = mFirstPlay.TryGetValue(me, out playing) && playing != FirstPlayStatus.COMPLETED;
            int step = 0;
            switch (path)
            {
                case "/member/liliaprogress":
                    {
                        string value = request["value"].Value;
                        int no = request["lilia_no"].AsInt;
                        data.Remove("message");
                        if (no < 1 || no > LILIA_STEPS.Length || value.Length != 1) { break; }
                        if (value == "2" && status[no - 1] != '2') { data["message"] = Done(me, no); }
                        mLilia[me] = status = status.Substring(0, no - 1) + value + status.Substring(no);
                    }
                    break;
                case "/gacha/gold":
                case "/gacha/eventcoin":
                case "/gacha/vc":
                    step = (int)LiliaStatusBit.LILIA_GACHA;
                    break;
                case "/cardbox/powerup":
                    step = (int)LiliaStatusBit.POWER_UP;
                    break;
                case "/battle/regist":
                    if (request["result"].Value == "clear") { step = (int)LiliaStatusBit.QUEST; }
                    break;
                case "/pvpbattle/regist":
                    {
                        PvPBattle battle;
                        if (!mBattles.TryGetValue(request["pvp_battle_no"].Value, out battle)) { break; }
                        if (battle.Type == PvPReadyType.QU.ToString()) { step = (int)LiliaStatusBit.QUICK_BATTLE; }
                        if (battle.Type == PvPReadyType.CS.ToString()) { step = (int)LiliaStatusBit.DAIRY_COLOSSEUM; }
                    }
                    break;
            }
            if (step > 0 && !firstPlay && status[step - 1] != '2')
            {
                JSONNode campaign = Done(me, step);
                mLilia[me] = status = status.Substring(0, step - 1) + "2" + status.Substring(step);
                campaign["lilia_status"] = status;
                if (data["campaign"] == null) { data["campaign"] = new JSONArray(); }
                data["campaign"].Add(campaign);
            }
            if (data["lilia_status"] != null || data["tutorial_status"] != null) { data["lilia_status"] = status; }
            if (data["user"]["tutorial_status"] != null) { data["user"]["lilia_status"] = status; }
        }

        /// <summary>Lilia's message for the step done (its type lilia_N), its VC given to the user.</summary>
        private JSONNode Done(string me, int step)
        {
            JSONNode message = JSON.Parse(DataFile("member/liliaprogress")["message"].ToString());
            message["type"] = "lilia_" + step;
            mWallets[me + " vc"] = Has(me, "vc") + message["vc"].AsDouble;
            return message;
        }
    }
}
