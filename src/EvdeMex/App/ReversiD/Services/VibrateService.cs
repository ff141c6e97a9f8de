/*
 * Makes the handheld vibrate a given number of times, one timer per pulse spaced 500 timer units
 * apart, and only while vibration is enabled in the device settings. The setting is checked when
 * the pulses are scheduled and again when each one fires.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Services
{
    public static class VibrateService
    {
        public static void Start(int count)
        {
            if (!DeviceSetting.EnabledVibration)
            {
                return;
            }
            for (var i = 0; i < count; ++i)
            {
                AddTimer(i * 500, () =>
                {
                    Vibrate();
                });
            }
        }

        public static void Vibrate()
        {
            if (!DeviceSetting.EnabledVibration)
            {
                return;
            }
            Handheld.Vibrate();
        }

        /// <summary>
        /// The closure captures id and reads it when the timer fires, by which time SetTimeout has
        /// returned and assigned it. Each timer therefore clears itself before running callback.
        /// </summary>
        private static void AddTimer(float delay, Action callback, string name = null)
        {
            var id = 0;
            id = Utils.Timer.SetTimeout(delay, () =>
            {
                Utils.Timer.ClearTimeout(id);
                callback();
            }, name);
        }
    }
}
