/*
 * Stores the real time since startup at SaveTime so callers can test how long has passed since
 * then.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers {
    public static class PauseTimeHelper {
        private static float mPausedTime = 0;

        public static float PausedTime {
            get { return mPausedTime; }
        }

        public static void SaveTime() {
            mPausedTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Strictly greater: saved at 100 and now 130, Via(30) is false and Via(29) true. Before
        /// any SaveTime, it measures from startup.
        /// </summary>
        public static bool Via(float seconds) {
            var diff = Time.realtimeSinceStartup - PausedTime;
            return diff > seconds;
        }
    }
}
