/*
 * Tells which step of the first-play tutorial the logged-in user is on by comparing the user's
 * FirstPlayStatus from UserManager with fixed values. It also sends first-play log entries through
 * FirstPlayLogAPI.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class FirstPlayHelper
    {
        public static bool RequiredIntro => Status == FirstPlayStatus.INTRO;

        public static bool RequiredFirstPlay => Status == FirstPlayStatus.INTRO_BATTLE;

        public static bool RequiredTribeTest => Status == FirstPlayStatus.TRIBE_TEST;

        /// <summary>
        /// True for any of the five FIRST_BATTLE steps, from FIRST_BATTLE_START through
        /// FIRST_BATTLE_4, so the how-to-battle guide stays required for that whole sequence.
        /// </summary>
        public static bool RequiredHowToBattle => Status == FirstPlayStatus.FIRST_BATTLE_START ||
                                                  Status == FirstPlayStatus.FIRST_BATTLE_1 ||
                                                  Status == FirstPlayStatus.FIRST_BATTLE_2 ||
                                                  Status == FirstPlayStatus.FIRST_BATTLE_3 ||
                                                  Status == FirstPlayStatus.FIRST_BATTLE_4;

        public static bool RequiredFirstGacha => Status == FirstPlayStatus.GACHA;

        public static bool RequiredRegisterUsername => Status == FirstPlayStatus.REGIST_USER_NAME;
        
        public static bool Completed => Status == FirstPlayStatus.COMPLETED;
        
        
        /// <summary>
        /// Builds a new FirstPlayLogAPI on the current session for each call and passes the reply
        /// to the optional callbacks. The sender argument is dropped, and a null callback means
        /// that outcome is ignored.
        /// </summary>
        public static void Log(FirstPlayLogId id, Action<JSONNode> success = null, Action<APIError> failure = null)
        {
            FirstPlayLogAPI logApi = new FirstPlayLogAPI(UserManager.Instance.Session);
            logApi.RegisterCallback(
                (sender, data) =>
                {
                    success?.Invoke(data);
                },
                (sender, apiError) =>
                {
                    failure?.Invoke(apiError);
                }
            );
            logApi.Send(id);
        }

        
        
        
        /// <summary>
        /// Read from UserManager on every access, with no caching, so each Required property
        /// reflects the current status.
        /// </summary>
        public static FirstPlayStatus Status => UserManager.Instance.User.FirstPlayStatus;
    }

}
