/*
 * Keeps a per-user card list on disk, compressed and encoded through AESUtils, and uses it to
 * shorten card requests. CreateRequestParams turns each unexpired cached card into a {card_uqid,
 * hash} pair and remembers those cards by uqid. CreateResponseCards merges the server's reply,
 * reuses a remembered card unless the server marks it busy, and replaces the whole cached list.
 * Changes set mUpdateFlag, which Save checks before writing. All state is static, and
 * InitWithUserId must run first so the path and list belong to the current user.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using SimpleJSON;

using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Caches
{
    public class APICardCache : AppCache
    {
        /// <summary>
        /// Each cached card carries its retrieval server time under this key, stored as a string.
        /// </summary>
        public const string CACHED_SERVER_TIME_KEY = "_cached_time_v2_2_0";
        public const string JSON_FILE_NAME = "cardbox.json";
        /// <summary>
        /// 24*60*60*1000 = 86,400,000, the age limit compared against server time in
        /// ExpiredCachedCard.
        /// </summary>
        public const double CACHED_EXPIRE_TIME = 24 * 60 * 60 * 1000; // 1日

        private static ulong mUserId;
        private static string mPath;
        private static JSONArray mCachedCardBox = new JSONArray();
        /// <summary>
        /// Maps uqid to cached card for the cards offered by the last CreateRequestParams;
        /// CreateResponseCards reads it and then empties it.
        /// </summary>
        private static Dictionary<string, JSONNode> mTempCachedParamsTable = new Dictionary<string, JSONNode>();
        /// <summary>
        /// Set whenever the cached list changes; Save writes only when it is set.
        /// </summary>
        private static bool mUpdateFlag;

        public static void InitWithUserId(ulong userId)
        {
            // Calling again with the same user keeps the in-memory state; a different user resets
            // it and reloads that user's file. Because mUserId starts at 0, an id of 0 does
            // nothing.
            if (mUserId != userId)
            {
                mUserId = userId;
                mPath = AppCache.GetUserPersistancePath(userId, JSON_FILE_NAME);
                mCachedCardBox = new JSONArray();
                mTempCachedParamsTable = new Dictionary<string, JSONNode>();
                Restore();
            }
        }

        public static void DeleteCacheFile()
        {
            var userId = UserPrefs.UserId;
            // Uses the user id from UserPrefs rather than mUserId, and does nothing without a
            // positive id.
            if (userId <= 0) return;

            mCachedCardBox = new JSONArray();
            mTempCachedParamsTable = new Dictionary<string, JSONNode>();

            var path = AppCache.GetUserPersistancePath(userId, JSON_FILE_NAME);
            AppCache.Delete(path);
        }

        public static JSONArray CreateRequestParams(double now)
        {
            var requestParams = new JSONArray();
            // The table is rebuilt on every call, so only the latest request's cards can be
            // merged.
            mTempCachedParamsTable = new Dictionary<string, JSONNode>();

            foreach (JSONNode card in mCachedCardBox)
            {
                // A card that throws while being read is skipped, and the loop goes on with the
                // rest.
                try
                {
                    // Cards with a missing, unparsable or too old timestamp are not offered to the
                    // server.
                    if (ExpiredCachedCard(card, now)) continue;

                    var cardUqid = card["card_uqid"];
                    var hash = card["hash"];

                    // A card is offered only if it has a uqid, a hash, and either card_id or
                    // card_master.
                    if ((card["card_id"] == null && card["card_master"] == null) || cardUqid == null || hash == null)
                    {
                        continue;
                    }

                    var item = new JSONClass();
                    item["card_uqid"] = cardUqid;
                    item["hash"] = hash;
                    requestParams.Add(item);

                    mTempCachedParamsTable[cardUqid.Value] = card;
                }
                catch (Exception) { }
            }

            return requestParams;
        }

        public static JSONArray CreateResponseCards(JSONArray cards, double retrievedServerTime)
        {
            var cachedTime = retrievedServerTime.ToString();
            var responseCards = new JSONArray();

            foreach (JSONNode card in cards)
            {
                string cardUqid = card["card_uqid"];
                JSONNode target = null;

                if (mTempCachedParamsTable.ContainsKey(cardUqid))
                {
                    // A busy card in the reply replaces the cached copy entirely.
                    if (card["is_busy"] != null)
                    {
                        target = card;
                        mUpdateFlag = true;
                    }
                    else
                    {
                        // Otherwise the cached card is reused and only can_evolution_type is
                        // copied over, when present.
                        target = mTempCachedParamsTable[cardUqid];
                        if (card["can_evolution_type"] != null)
                        {
                            target["can_evolution_type"] = card["can_evolution_type"].AsArray;
                            mUpdateFlag = true;
                        }
                    }
                }
                else
                {
                    // A uqid that was not offered is taken as the server sends it.
                    target = card;
                    mUpdateFlag = true;
                }

                // Every returned card, reused ones included, is stamped with the retrieval time,
                // e.g. 1,000,000 makes it expire after 87,400,000.
                target[CACHED_SERVER_TIME_KEY] = cachedTime;
                responseCards.Add(target);
            }

            // Cards absent from the reply are dropped from the cache.
            mCachedCardBox = responseCards;
            mTempCachedParamsTable = new Dictionary<string, JSONNode>();

            return responseCards;
        }

        public static void Save(bool isAsync = true)
        {
            if (!mUpdateFlag) return;

            // The flag is cleared before writing, so a change made during an async write asks for
            // another save.
            mUpdateFlag = false;

            if (isAsync)
            {
                // The async path writes on a thread-pool thread.
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    SaveAsync();
                });
            }
            else
            {
                SaveSync();
            }
        }

        /// <summary>
        /// Test hook: installs a list directly and marks it dirty so Save will write it.
        /// </summary>
        public static void Restore_ForAPICardCacheTests(JSONArray ary)
        {
            mUpdateFlag = true;
            mCachedCardBox = ary;
        }

        private static void SaveAsync()
        {
            // Locks on the list object being written.
            lock (mCachedCardBox)
            {
                SaveSync();
            }
        }

        private static void SaveSync()
        {
            // Nothing is written until InitWithUserId has set a path and a non-zero user.
            if (mPath == null || mUserId == 0 || mCachedCardBox == null) return;

            string data = mCachedCardBox.ToString();
            // The ref argument is replaced with the compressed, encoded text.
            AESUtils.ToZipAndEncode(ref data);
            AppCache.Save(mPath, data);
        }

        private static void Restore()
        {
            // A missing file yields null and leaves the empty list.
            string data = AppCache.Restore(mPath, null);

            // Content that fails to decode, unzip or parse is ignored.
            try
            {
                if (data != null)
                {
                    AESUtils.ToDecodeAndUnzip(ref data);
                    mCachedCardBox = JSON.Parse(data).AsArray;
                }
            }
            catch (Exception) { }

            // AsArray gives null when the parsed root is not an array, so fall back to an empty
            // list.
            if (mCachedCardBox == null)
            {
                mCachedCardBox = new JSONArray();
            }
        }

        private static bool ExpiredCachedCard(JSONNode card, double now)
        {
            string cachedTimeText = card[CACHED_SERVER_TIME_KEY];
            double cachedTime;
            // A card without a readable timestamp counts as expired.
            if (!double.TryParse(cachedTimeText, out cachedTime))
            {
                return true;
            }

            // Example: cached at 0, it is kept at now = 86,400,000 and expired at 86,400,001.
            return now > cachedTime + CACHED_EXPIRE_TIME;
        }
    }
}
