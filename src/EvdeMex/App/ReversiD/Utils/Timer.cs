/*
 * Runs callbacks after a delay given in milliseconds. A hidden GameObject is created on first use
 * and kept across scene loads; its behaviour starts one coroutine per timer. SetTimeout returns an
 * id; ClearTimeout removes that id from the active set, so the coroutine skips the callback when
 * it wakes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public class Timer
    {
        public Timer()
        {
        }

        class TimeoutBehavior : MonoBehaviour
        {
            int id = 0;

            public HashSet<int> activeId = new HashSet<int>();
            public Dictionary<float, WaitForSeconds> waitCache = new Dictionary<float, WaitForSeconds>();

            public TimeoutBehavior()
            {
            }

            public int StartTimer(float delay, Action action)
            {
                // The mask keeps ids non-negative when the counter wraps past int.MaxValue.
                id = (id + 1) & 0x7FFFFFFF;
                activeId.Add(id);
                StartCoroutine(Timer(delay, id, action));
                return id;
            }

            IEnumerator Timer(float delay, int id, Action action)
            {
                if (!waitCache.ContainsKey(delay))
                {
                    // The cache is keyed by the millisecond delay, but WaitForSeconds takes
                    // seconds: 250 gives a 0.25 s wait, and timers with the same delay share one
                    // instance.
                    waitCache[delay] = new WaitForSeconds(delay / 1000);
                }

                yield return waitCache[delay];

                if (activeId.Contains(id))
                {
                    action();
                    activeId.Remove(id);
                }
            }
        }

        static TimeoutBehavior instance;

        public static int SetTimeout(float delay_ms, Action callback, string name = null)
        {
            if (instance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "TimeoutBehavior";
                instance = obj.AddComponent<TimeoutBehavior>();
                GameObject.DontDestroyOnLoad(instance);
            }
            return instance.StartTimer(delay_ms, callback);
        }

        public static void ClearTimeout(int id)
        {
            if (instance != null)
            {
                instance.activeId.Remove(id);
            }
        }

    }
}
