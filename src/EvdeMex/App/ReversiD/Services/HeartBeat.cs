/*
 * Keeps a PvP connection alive by sending a ping every 3 seconds from a coroutine. Failures are
 * counted, and a disconnect is reported after four sends in a row fail. Start ignores a second
 * call while running, Stop ends the coroutine, Reset restarts the timer, and Discard stops and
 * drops the connection.
 */
using SimpleJSON;
using System.Collections;
using System;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Services
{
    public class HeartBeat : ILiveStatus
    {
        PvPPlayConnection playServer;
        readonly JSONClass pingMessage;
        /// <summary>
        /// One tick is 100 ns, so 30,000,000 ticks is 3 seconds.
        /// </summary>
        const long interval = 30L * 1000 * 1000 * 1000 / 1000; // 3sec (1 tick = 100 nanosec)
        long next;
        Routine2 beating;
        int failedCount = 0;

        internal HeartBeat(PvPPlayConnection play)
        {
            playServer = play;
            pingMessage = new JSONClass();
            pingMessage["action"] = "ping";
        }

        public void Start()
        {
            if (beating != null)
            {
                return;
            }
            // The first ping goes out one interval after Start, not at once.
            next = DateTime.Now.Ticks + interval;
            beating = Routine2.FromEnumerator(Beat());
            UnityUtils.StartCoroutine(beating);
        }

        public void Stop()
        {
            if (beating == null)
            {
                return;
            }
            beating.Stop();
            beating = null;
        }

        public void Reset()
        {
            Stop();
            Start();
        }

        public void Discard()
        {
            Stop();
            playServer = null;
        }


        IEnumerator Beat()
        {
            bool looping = true;
            while (looping)
            {
                while (DateTime.Now.Ticks < next)
                {
                    yield return null;
                }
                // The next deadline is counted from now, so a late frame pushes later pings back
                // instead of sending a burst.
                next = DateTime.Now.Ticks + interval;
                playServer.Send(pingMessage,
                    () => { failedCount = 0; },
                    (e) =>
                    {
                        // Each success resets the count, so only failures in a row count. The
                        // fourth one stops the beat, passes null to the disconnect callback and
                        // ends the loop.
                        failedCount++;
                        if (failedCount >= 4)
                        {
                            Stop();
                            playServer.InvokeDisconnectPlayerCallBack(null);
                            looping = false;
                        }
                    });
            }
        }
    }
}
