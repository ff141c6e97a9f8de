/*
 * Keeps the board definitions in static state shared by the whole app: the raw board array, a list
 * of every board, and a list of the boards whose pvp_enable is 1. RetrieveJSONIfRequired fetches
 * through GetBoardAPI only when nothing is loaded or StaticData reports a newer board timestamp
 * than the last successful parse. ParseJSON then rebuilds both lists and reports through the
 * callback, where null means success and a string is the error message. The board-id helpers pick
 * from these lists, by weight or uniformly, and fall back to the PvP list whenever their input is
 * empty or cannot be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleJSON;

using UnityEngine;

using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Utils;


namespace EvdeMex.App.ReversiD.Common.Models {
    /// <summary>
    /// 盤面データJSON
    /// </summary>
    public static class BattleBoardJSON {
        /// <summary>
        /// Set to the "board" node on parse and reset to null by Fail, which makes the next
        /// IsRequiredRetrieveJSON return true.
        /// </summary>
        public static JSONNode JSON { get; private set; }
        public static List<JSONNode> BoardJSONList { get; private set; }
        public static List<JSONNode> PvPBoardJSONList { get; private set; }

        /// <summary>
        /// The board_last_modified value of the last successful parse; it is 0 before any parse and
        /// after a failure.
        /// </summary>
        static double mLastModified;

        /// <summary>
        /// 対戦中の盤面IDを取得
        /// </summary>
        /// <returns></returns>
        public static string GetRandomPvPBoardId() {
            List<JSONNode> boards = PvPBoardJSONList;
            return GetRandomPvPBoardId(boards);
        }

        /// <summary>
        /// Uses the battle area's own board list; if that list comes back empty, the private
        /// overload falls back to PvPBoardJSONList.
        /// </summary>
        public static string GetRandomPvPBoardId(IBattleArea battleArea) {
            List<JSONNode> boards = GetPvPBattleBoardIdList(battleArea);
            return GetRandomPvPBoardId(boards);
        }

        /// <summary>
        /// 盤面リストから重みに従ってランダムに盤面IDを取得
        /// </summary>
        /// <returns></returns>
        private static string GetRandomPvPBoardId(List<JSONNode> data) {
            // An empty or null list falls back to the global PvP list, which ParseJSON guarantees
            // to be non-empty on success; before a successful parse no board id is returned.
            if (data == null || data.Count == 0) {
                if (PvPBoardJSONList == null || PvPBoardJSONList.Count == 0) return null;
                data = PvPBoardJSONList;
            }

            // Builds two parallel lists, so the index returned by MathUtils.GetRandomIndex over
            // the weights maps straight back to a board id at the same position.
            var boardIds = new List<string>();
            var weights = new List<int>();
            foreach (var json in data) {
                boardIds.Add((string)json["id"]);
                weights.Add(json["weight"].AsInt);
            }
            var index = MathUtils.GetRandomIndex(weights.ToArray());
            // A -1 result is turned into the first board.
            if (index == -1) index = 0;
            return boardIds[index];
        }

        /// <summary>
        /// 対戦エリアの盤面リストを取得
        /// </summary>
        /// <returns></returns>
        public static List<JSONNode> GetPvPBattleBoardIdList(IBattleArea battleArea) {
            // A null area returns the global PvP list itself rather than a copy, or a new empty
            // list before any parse.
            if (battleArea == null) return PvPBoardJSONList ?? new List<JSONNode>();

            List<JSONNode> data = null;
            try {
                // COLOSSEUM uses every map in MapList. CUP uses the entry of MapList indexed by
                // the schedule's value for the current API time.
                if (battleArea.BattleType == BattleType.COLOSSEUM) {
                    data = battleArea.MapList.Childs.Select(x => x).ToList();
                } else if (battleArea.BattleType == BattleType.CUP) {
                    var sec = battleArea.ScheduleList.GetViaDaysFromFirstBattleTerm(APIClock.Instance.Now);
                    var cupMaps = battleArea.MapList[sec].AsArray;
                    data = cupMaps.Childs.Select(x => x).ToList();
                }
            } catch (Exception) {
            }
            // Any exception while reading the area, and any battle type other than the two above,
            // ends as an empty list; GetRandomPvPBoardId then uses the global PvP list.
            return data ?? new List<JSONNode>();
        }

        /// <summary>
        /// 設定から再取得が必要ならばJSON取得する
        /// </summary>
        /// <returns></returns>
        public static void RetrieveJSONIfRequired(Action<string> resultCallback) {
            // When no fetch is needed the callback still runs, with null, so callers continue the
            // same way as after a successful fetch.
            if (!IsRequiredRetrieveJSON) {
                resultCallback(null);
                return;
            }

            RetrieveJSON(resultCallback);
        }

        /// <summary>
        /// 与えられた盤面IDリストからランダムに盤面IDを取得する、空だった場合は対戦用の盤面IDリストからランダムに返す
        /// </summary>
        public static string GetBoardId(List<string> boardIdList) {
            if (boardIdList == null || boardIdList.Count == 0) {
                return GetRandomPvPBoardId();
            }

            try {
                // Range with int arguments excludes the upper bound, so rand is always a valid
                // index from 0 to Count-1.
                var rand = UnityEngine.Random.Range(0, boardIdList.Count);
                var boardId = boardIdList[rand];
                // The chosen id must exist in the full board list, not only the PvP list. An
                // unknown id, or BoardJSONList still being null before any parse, falls back to a
                // random PvP board.
                var isExist = BoardJSONList.Any(node => {
                    return node["id"].Value == boardId;
                });
                return isExist ? boardId : GetRandomPvPBoardId();
            } catch (Exception) {
                return GetRandomPvPBoardId();
            }
        }

        /// <summary>
        /// 練習用の盤面IDを取得する
        /// 設定された時間内にいる場合は、練習用の盤面IDを利用した盤面IDを返す。外側だった場合はランダムに対戦用の盤面IDを返す
        /// </summary>
        /// <returns>The practice board identifier.</returns>
        public static string GetPracticeBoardId() {
            // Inside the practice time window set in StaticData, the practice board id list is
            // used; outside it, a weighted random PvP board is returned.
            if (EvdeMex.App.ReversiD.Utils.DateTimeUtils.IsDuration(APIClock.Instance.Now, StaticData.Instance.PracticeBattleBoardFromTime, StaticData.Instance.PracticeBattleBoardToTime)) {
                return GetBoardId(StaticData.Instance.PracticeBattleBoardIds);
            }
            return GetRandomPvPBoardId();
        }

        /// <summary>
        /// JSON取得が必要かを判定
        /// </summary>
        static bool IsRequiredRetrieveJSON {
            get {
                // A strictly newer server timestamp, or no JSON yet, forces a fetch. After Fail
                // has reset mLastModified to 0, any positive server timestamp also forces one.
                bool isNewBoard = mLastModified < StaticData.Instance.BoardLastModified;
                bool isRequired = isNewBoard || JSON == null;
                return isRequired;
            }
        }

        /// <summary>
        /// 盤面データを取得
        /// </summary>
        static void RetrieveJSON(System.Action<string> resultCallback) {
            var api = new GetBoardAPI();
            api.RegisterCallback (
                (sender, json) => {
                    ParseJSON(json, resultCallback);
                },
                (sender, apiError) => {
                    // An API error skips parsing, so the lists and the timestamp keep their
                    // earlier values.
                    resultCallback("盤面データを取得できません。" + apiError.Message);
                }
            );
            api.Send ();
        }

        /// <summary>
        /// JSONをパース
        /// </summary>
        static void ParseJSON(JSONNode json, Action<string> resultCallback) {
            // Both lists are replaced before parsing starts, so a failed parse leaves them holding
            // whatever was added before the exception or the empty-PvP check.
            BoardJSONList = new List<JSONNode>();
            PvPBoardJSONList = new List<JSONNode>();
            try {
                JSON = json["board"];
                int cnt = JSON.AsArray.Count;
                for (int i = 0; i < cnt; i++) {
                    BoardJSONList.Add(JSON.AsArray[i]);
                    if (JSON.AsArray[i]["pvp_enable"].AsInt == 1) {
                        PvPBoardJSONList.Add(JSON.AsArray[i]);
                    }
                }
                // Recorded only after every board was read, so a throw above leaves the old
                // timestamp in place for Fail to clear.
                mLastModified = json["board_last_modified"].AsDouble;

            } catch (Exception e) {
                Fail(resultCallback, "盤面データのパースに失敗しました。設定が不正です。\n\n" + e.Message);
                return;
            }

            // A board set with no PvP board counts as a failure, so every successful parse leaves
            // at least one PvP board for the random pickers.
            if (PvPBoardJSONList.Count == 0) {
                Fail(resultCallback, "盤面データのパースに失敗しました。PvP用の盤面データが存在しません。");
                return;
            }

            resultCallback(null);
        }

        /// <summary>
        /// テスト用にjsonをセットする
        /// </summary>
        /// <param name="testNode"></param>
        public static void Test_RegisterJSON(JSONNode testNode) {
            // Runs the normal parse with a callback that ignores the result.
            ParseJSON(testNode, errorMessage => { });
        }

        /// <summary>
        /// Clears JSON and the timestamp so the next RetrieveJSONIfRequired fetches again. The
        /// callback may be null.
        /// </summary>
        static void Fail(Action<string> errorCallback, string message) {
            JSON = null;
            mLastModified = 0;
            if (errorCallback != null) {
                errorCallback(message);
            }
        }
    }
}
