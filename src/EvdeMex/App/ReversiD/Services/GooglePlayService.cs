/*
 * Wraps Google Play Games achievements and remembers sign-in choices in PlayerPrefs. Each
 * achievement call returns at once unless GooglePlayConnection reports connected.
 * UnlockAreaAchievement builds an id from an area number and records the number in the static
 * unlockedAreaId; UnlockNextAreaAchievement adds one to it, and ResetAllAchievements sets it back
 * to 0. Two int flags record whether the player is signed in and whether they signed out, which
 * turns automatic sign-in off.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;


namespace EvdeMex.App.ReversiD.Services
{
    /// <summary>
    /// GooglePlayService連携.
    /// </summary>
    public static class GooglePlayService
    {
        private const string FLAG_KEY = "Sign in to Play Service";
        private const string AUTO_SIGN_IN_FLAG_KEY = "Auto sign in to Play Service";

        public static bool IsConnected
        {
            get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; }
        }

        /// <summary>
        /// 指定番号の実績をアンロック
        /// </summary>
        public static void UnlockAreaAchievement(int areaId)
        {
            // 未接続の場合は呼び出さない
            if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            {
                return;
            }

            // 実績ID.
            string Achievement_XX = string.Format("achievement_{0:00}", areaId);

            // 実績解除依頼 (問答無用で解除リクエストを投げており、2回目以降はなにもしない).
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(Achievement_XX);

            // The id is "achievement_" plus the area number with at least two digits: area 3 gives
            // "achievement_03" and area 12 gives "achievement_12".
            unlockedAreaId = areaId;
        }

        /// <summary>
        /// 次のエリアのアチーブメントをアンロック
        /// </summary>
        public static void UnlockNextAreaAchievement()
        {
            // 未接続の場合は呼び出さない
            if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            {
                return;
            }

            // unlockedAreaId lives only in memory and starts at 0, so with no earlier unlock since
            // launch this targets area 1.
            int nextAreaId = unlockedAreaId + 1;
            UnlockAreaAchievement(nextAreaId);
        }

        public static int unlockedAreaId = 0;

        /// <summary>
        /// 全実績のリセット
        /// </summary>
        public static void ResetAllAchievements()
        {
            // 未接続の場合は呼び出さない
            if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
            {
                return;
            }

            SA_Singleton<GooglePlayManager>.instance.ResetAllAchievements();

            unlockedAreaId = 0;
        }

        /// <summary>
        /// サインイン状態を確認する
        /// </summary>
        /// <returns>true:サインイン状態</returns>
        public static bool CheckSigninFlag()
        {
            // A missing key reads as 0, which means not signed in.
            int state = (PlayerPrefs.HasKey(FLAG_KEY)) ? PlayerPrefs.GetInt(FLAG_KEY) : 0;
            return state == 1;
        }

        /// <summary>
        /// サインイン状態を記録する
        /// </summary>
        /// <param name="state">true:サインイン状態</param>
        public static void UpdateSigninFlag(bool state)
        {
            PlayerPrefs.SetInt(FLAG_KEY, state ? 1 : 0);
            // Signing out sets the auto flag to 1. Nothing in this class sets it back to 0, so a
            // later sign-in leaves auto sign-in off.
            if (!state)
            {
                // サインアウトしたなら自動サインインしないよう記録する
                PlayerPrefs.SetInt(AUTO_SIGN_IN_FLAG_KEY, 1);
            }
        }

        /// <summary>
        /// 自動サインインされるかどうかを確認する
        /// </summary>
        /// <returns>true:される / false:されない</returns>
        public static bool CheckAutoSigninFlag()
        {
            int state = (PlayerPrefs.HasKey(AUTO_SIGN_IN_FLAG_KEY)) ? PlayerPrefs.GetInt(AUTO_SIGN_IN_FLAG_KEY) : 0;
            // The meaning is inverted: a missing key or 0 allows auto sign-in, and 1 turns it off.
            return state == 0;
        }
    }
}
