/*
 * While Loop is true, polls the play server every 15 seconds with an OPPONENT_LIVE_STATUS game
 * command, as a coroutine started by Start and ended by Stop or Discard. A successful reply resets
 * a failure counter. An offline-opponent reply or any other failure raises it, and from the fifth
 * failure since the last success, PvP.Instance.OnDisconnectOpponent or the player-disconnect
 * callback is called. A closed room calls the player-disconnect callback at once and ends the
 * loop. Other failures below the limit ask the connection to reconnect.
 */
using System;
using System.Collections;
using UnityEngine;
using EvdeMex.App.ReversiD.PvPs;

namespace EvdeMex.App.ReversiD.Services
{
    public class OpponentLiveStatus : ILiveStatus
    {
        private PvPPlayConnection PlayConnection;

        /// <summary>
        /// 150,000,000 ticks of 100 ns each is 15 seconds.
        /// </summary>
        private const long interval = 1500000000 / 10; //15秒

        public OpponentLiveStatus(PvPPlayConnection playConnection)
        {
            this.PlayConnection = playConnection;
        }

        public bool Loop { get; private set; }

        /// <summary>
        /// Static, so the count is shared by every instance and carries over into a new Start.
        /// </summary>
        private static int disconnectedCount = 0;

        public void Start()
        {
            // Stopping the old routine first keeps only one beat per instance running.
            UnityUtils.StopCoroutine(_beat);
            _beat = Beat();
            Loop = true;
            UnityUtils.StartCoroutine(_beat);
        }

        public void Stop()
        {
            Loop = false;
        }

        public void Reset()
        {
        }

        public void Discard()
        {
            Stop();
            PlayConnection = null;
        }

        private IEnumerator _beat;

        private IEnumerator Beat()
        {
            long next = DateTime.Now.Ticks + interval;
            while ( Loop )
            {
                if ( DateTime.Now.Ticks < next )
                {
                    yield return null;
                }
                else
                {
                    try
                    {
                        PlayConnection.Game(CommandType.OPPONENT_LIVE_STATUS, () => {
                            //---SUCCESS---
                            disconnectedCount = 0;
                        }, (string status) => {
                            //---FAILURE---
                            if ( status == PlayServerErrorCode.OPPONTN_OFFLINE )
                            {
                                // Post-increment: counts 0 to 3 pass and count 4 triggers, i.e.
                                // the fifth failure. The loop keeps running here, so each later
                                // offline reply triggers again.
                                if ( disconnectedCount++ > 3 )
                                {
                                    PvP.Instance.OnDisconnectOpponent(null, null);
                                }
                            }
                            else if ( status == PlayServerErrorCode.CLOSED_ROOM )
                            {
                                PlayConnection.InvokeDisconnectPlayerCallBack("相手が離脱したためバトルを継続できませんでした。");
                                Loop = false;
                            }
                            else if ( disconnectedCount++ > 3 )
                            {
                                PlayConnection.InvokeDisconnectPlayerCallBack();
                                Loop = false;
                            }
                            else
                            {
                                PlayConnection.Reconnect();
                            }
                        });
                    }
                    catch(Exception)
                    {
                        PlayConnection.Reconnect();
                    }
                    // The next beat is timed from when the command was sent, not from its reply.
                    next = DateTime.Now.Ticks + interval;
                }
            }
        }
    }
}

namespace EvdeMex.App.ReversiD.Services
{
    public static class PlayServerErrorCode
    {
        // 相手がオフラインの時返ってくるエラーメッセージ
        public static string OPPONTN_OFFLINE = "errors.play.offline.rival";

        public static string CLOSED_ROOM = "errors.play.closed.room";
    }
}
