// Stand-in for the game's server (not the real server's code), the gacha's bingo and the VC balance: each user's
// board of a gacha with a bingo (gacha/list's "bingo" of that gacha), first as that file gives it. Each draw of that
// gacha gets a cell not yet got, at random: the draw's answer holds the board before it (got_layout), the cell
// (got_location) and whether it completes a line (is_bingo: a row, column or diagonal of the 3x3 sheet, the lines of
// ImmutableGachaBingoModel); the cell's reward, and on a bingo the board's bingo_reward, are added to the user's kept
// currencies; a full board starts the next sheet. /gacha/bingostatus answers the kept board. /member/vcbalance
// answers the user's kept VC, all of it free (no purchase is paid here).
using System.Collections.Generic;
using SimpleJSON;

namespace GameServer
{
    public partial class Server
    {
        // The lines of the sheet, its cells row by row: three rows, three columns, the two diagonals.
        private static readonly int[][] BINGO_LINES =
        {
            new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 },
            new[] { 0, 3, 6 }, new[] { 1, 4, 7 }, new[] { 2, 5, 8 },
            new[] { 0, 4, 8 }, new[] { 2, 4, 6 }
        };

        /// <summary>The gacha's bingo and the VC balance (called under the users' lock, after the path's own answer).</summary>
        private void Gacha(string path, string me, JSONNode request, JSONNode data)
        {
            switch (path)
            {
                case "/member/vcbalance":
                    data["vc_count_paid"].AsInt = 0;
                    data["vc_count_free"].AsDouble = Has(me, "vc");
                    break;
                case "/gacha/bingostatus":
                case "/gacha/gold":
                case "/gacha/eventcoin":
                case "/gacha/vc":
                    {
                        JSONNode bingo = Bingo(me, request["gacha_id"].Value);
                        if (bingo == null) { break; }
                        if (path == "/gacha/bingostatus")
                        {
                            foreach (var key in ((JSONClass)bingo).Keys) { data[key] = bingo[key]; }
                            break;
                        }
                        JSONNode got = bingo["got_layout"];
                        var left = new List<int>();
                        for (int i = 0; i < got.Count; i++) { if (got[i].AsInt == 0) { left.Add(i); } }
                        if (left.Count == 0)
                        {
                            // The board is full: the next sheet, none of it got.
                            bingo["sheet_no"].AsInt = bingo["sheet_no"].AsInt + 1;
                            for (int i = 0; i < got.Count; i++) { got[i].AsInt = 0; left.Add(i); }
                        }
                        int cell = left[mRandom.Next(left.Count)];
                        bool line = false;
                        foreach (int[] cells in BINGO_LINES)
                        {
                            if (System.Array.IndexOf(cells, cell) >= 0 && System.Array.TrueForAll(cells, c => c == cell || got[c].AsInt > 0)) { line = true; }
                        }
                        bingo["got_location"].AsInt = cell;
                        bingo["is_bingo"].AsBool = line;
                        data["bingo"] = JSON.Parse(bingo.ToString());
                        Reward(me, data, bingo["sheet_layout"][cell]);
                        if (line) { Reward(me, data, bingo["bingo_reward"]); }
                        got[cell].AsInt = 1;
                        var board = new JSONClass();
                        board["sheet_no"] = bingo["sheet_no"];
                        board["got_layout"] = got;
                        mBingos[me + " " + bingo["bingo_id"].Value] = board;
                    }
                    break;
            }
        }

        /// <summary>The user's board of the gacha's bingo (none: null), as kept, first as gacha/list gives it.</summary>
        private JSONNode Bingo(string user, string gachaId)
        {
            foreach (JSONNode gacha in DataFile("gacha/list")["gacha"].Childs)
            {
                if (gacha["gacha_id"].Value != gachaId || gacha["bingo"] == null) { continue; }
                JSONNode bingo = JSON.Parse(gacha["bingo"].ToString()), kept;
                if (mBingos.TryGetValue(user + " " + bingo["bingo_id"].Value, out kept))
                {
                    bingo["sheet_no"] = kept["sheet_no"];
                    bingo["got_layout"] = JSON.Parse(kept["got_layout"].ToString());
                }
                return bingo;
            }
            return null;
        }

        /// <summary>A reward of a currency added to what the user has, told in the answer (X_before, X_after) as the game merges it.</summary>
        private void Reward(string user, JSONNode data, JSONNode reward)
        {
            string currency = reward["reward_type"].Value.ToLower();
            if (System.Array.IndexOf(CURRENCIES, currency) < 0) { return; }
            if (data[currency + "_before"] == null)
            {
                data[currency + "_before"].AsDouble = Has(user, currency);
                data[currency + "_after"].AsDouble = Has(user, currency);
            }
            data[currency + "_after"].AsDouble = data[currency + "_after"].AsDouble + reward["amount"].AsDouble;
        }
    }
}
