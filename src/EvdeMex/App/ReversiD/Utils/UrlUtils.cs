/*
 * Builds request URLs by adding query parameters and an optional fragment to an absolute URL.
 * BuildRequestUrl adds a random value in development mode, the OS letter, the app version and the
 * session. When the SDK login data parses as JSON, it also adds two account ids, all through Add.
 * Add rebuilds the URL each time: it parses the current query into a NameValueCollection, adds the
 * pair and writes the query back with BuildQueryString. The fragment goes on last through AddHash,
 * because every Add drops the fragment.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class UrlUtils
    {
        /// <summary>
        /// URLを指定すると、対象URLがセッション付与が必要なURLかどうかを返す
        /// </summary>
        /// <param name="url">対象URL</param>
        /// <returns>true=セッション必須, false=セッション不要</returns>
        public static bool IsRequiredSession(string url)
        {
            return true;
        }

        /// <summary>
        /// 共通オプションを付与したURLを返す
        /// </summary>
        /// <param name="targetUrl">対象とするURL</param>
        /// <param name="session">セッションを指定する。不要なら空で構わない。</param>
        /// <param name="hash">ハッシュを指定する, # も含めたパスで指定する。なければ空。</param>
        /// <returns>共通オプション付与後のURL</returns>
        public static string BuildRequestUrl(string targetUrl, string session, string hash)
        {
            if (string.IsNullOrEmpty(targetUrl))
            {
                // 対象URLが存在しない時は共通オプションを付与しない。
                return string.Empty;
            }
            string requestUrl = targetUrl;

            // DEVELOPMETモードのときはキャッシュ対策としてランダム値を付与する。
            if (ApplicationSettings.AppMode == AppMode.DEVELOPMENT)
            {
                // The value is any integer from 0 through 9999, since Range's int upper bound is
                // exclusive.
                requestUrl = Add(requestUrl, "rnd", UnityEngine.Random.Range(0, 10000).ToString());
            }

            // OSの種類 A=Android, I=iOS
            requestUrl = Add(requestUrl, "os", OSString);
            // アプリバージョン
            requestUrl = Add(requestUrl, "version", "2.9.4");

            // セッション
            requestUrl = Add(requestUrl, "session", session);

            // プラットフォームアカウント
            // ican_platform_account
            // gamaアカウント
            // ican_account

            // プラットフォームアカウント(このアプリだけでICANを扱うのでIDのみを返す)
            string pluginStr = SDKWrapper.Instance.GetLoginData();
            // The account parameters are added only when the login data parses. Add skips a null
            // session or account, while an empty string still adds key=.
            JSONNode loginJson = JSONNode.Parse(pluginStr);
            if (loginJson != null)
            {
                string platformAccount = (string)loginJson["account"];
                requestUrl = Add(requestUrl, "ican_platform_account", platformAccount);
                // Gamaアカウント
                string gameAccount = SDKWrapper.Instance.GetICANGameAccount();
                requestUrl = Add(requestUrl, "ican_account", gameAccount);
            }

            // ハッシュの付与（必ず最後）
            requestUrl = AddHash(requestUrl, hash);

            return requestUrl;
        }

        /// <summary>
        /// QueryStringを付与する
        /// </summary>
        /// <param name="targetUrl">対象URL</param>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <returns>対象URLにQueryStringを付与したURL</returns>
        public static string Add(string targetUrl, string key, string value)
        {
            if (string.IsNullOrEmpty(targetUrl) || key == null || value == null)
            {
                return targetUrl;
            }

            // targetUrl must be absolute; new Uri throws UriFormatException for a relative one.
            Uri url = new Uri(targetUrl);

            NameValueCollection nvc = ParseQueryString(url.Query);
            // Adding a key that already exists appends a second value, and BuildQueryString writes
            // only the last one, so ?a=1 plus (a, 2) becomes ?a=2 with a in its old place. The
            // default comparer ignores case, so A and a merge.
            nvc.Add(key, value);

            // GetLeftPart(Path) keeps only the scheme, host and path, so any fragment in the URL
            // is dropped. Key and value are inserted as given, without escaping.
            return url.GetLeftPart(UriPartial.Path) + BuildQueryString(nvc);
        }

        /// <summary>
        /// URLを置換する
        /// </summary>
        /// <param name="url">置換対象URL</param>
        /// <param name="from">マッチ文字列</param>
        /// <param name="to">置換文字列</param>
        /// <returns>置換したURL</returns>
        public static string Replace(string url, string from, string to)
        {
            if (url == null || from == null || to == null)
            {
                return url;
            }
            // Replaces every occurrence with a plain, case-sensitive match; null arguments return
            // url unchanged.
            return url.Replace(from, to);
        }

        #region PrivateMethods

        /// <summary>
        /// 対象OSを取得する
        /// </summary>
        private static string OSString
        {
            get
            {
                // Every platform except iPhone, the editor included, reports A.
                return Application.platform == RuntimePlatform.IPhonePlayer ? "I" : "A";
            }
        }

        /// <summary>
        /// ハッシュが正しいフォーマットなら付与する
        /// </summary>
        /// <param name="targetUrl">対象URL</param>
        /// <param name="value">ハッシュフラグ問わず値が入っている？</param>
        /// <returns>対象URLにハッシュを付与したURL</returns>
        private static string AddHash(string targetUrl, string value)
        {
            // A value that does not start with # is ignored: top adds nothing, while #top is
            // appended as is.
            if (string.IsNullOrEmpty(targetUrl) || value == null || !value.StartsWith("#"))
            {
                return targetUrl;
            }

            return targetUrl + value;
        }

        /// <summary>
        /// QueryString形式の文字列を[キー=値]のフォーマットでパースする。
        /// </summary>
        /// <param name="value">QueryString (例："?key=val&amp;key2=val2")</param>
        /// <returns>パース結果</returns>
        private static NameValueCollection ParseQueryString(string value)
        {
            NameValueCollection result = new NameValueCollection();
            // Only a string that begins with ? is parsed; anything else gives an empty collection.
            if (string.IsNullOrEmpty(value) || !value.StartsWith("?"))
            {
                return result;
            }

            string tmp = value.Substring(1);
            foreach (string item in Regex.Split(tmp, "&"))
            {
                string[] sets = Regex.Split(item, "=");
                // A pair without exactly one = keeps its first part as the key with an empty
                // value: flag gives flag= and a=b=c gives a=.
                if (sets.Length == 2)
                {
                    result.Add(sets[0], sets[1]);
                }
                else
                {
                    result.Add(sets[0], string.Empty);
                }
            }

            return result;
        }

        /// <summary>
        /// [キー=値]フォーマットの情報をQueryString形式の文字列にする。
        /// </summary>
        /// <param name="nvc">[キー=値]フォーマット</param>
        /// <returns>パース結果のQueryString</returns>
        private static string BuildQueryString(NameValueCollection nvc)
        {
            string result = string.Empty;
            if (nvc == null || nvc.Count == 0)
            {
                return result;
            }

            foreach (string key in nvc.AllKeys)
            {
                string[] values = nvc.GetValues(key);
                // The first pair gets ?, and every later one gets &.
                result += result.Contains("?") ? "&" : "?";
                // Only the last value of a repeated key is written.
                result += string.Format("{0}={1}", key, values[values.Length - 1]);
            }

            return result;
        }

        #endregion PrivateMethods
    }
}
