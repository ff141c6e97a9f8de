/*
 * A do-nothing IPvPStartView, returned by the factory when no real start view can be created.
 * Build and Show each yield a single null and then finish, so a caller running them as coroutines
 * just waits one frame. Show never calls its callback, and Destroy has no effect.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

using pumpkin.display;

using System;
using System.Collections;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// IPvPStartViewの要求を満たす何もないやつ.
    /// </summary>
    public class EmptyPvPStartView : DisplayObjectContainer, IPvPStartView
    {
        public EmptyPvPStartView()
        {
            return;
        }

        /// <summary>
        /// All parameters are ignored; the wide signature exists only so the type satisfies
        /// IPvPStartView.
        /// </summary>
        public IEnumerator Build(Tribe playerTribe, Tribe opponentTribe, string playerName, string opponentName, bool isPlayerOfficial,
                                bool isOpponentOfficial, Texture2D tex_player, Texture2D tex_opposite, PvPType pvpType = PvPType.UNKNOWN,
                                string playerClassMatchId = null, string bossClassMatchId = null,
                                int playerContinuousWinCount = 0, int playerRanking = 0,            // 自分側の連勝数、ランキングを追加
                                int opponentContinuousWinCount = 0, int opponentRanking = 0,        // 相手側の連勝数、ランキングを追加
                                string playerClassRankId = null, string oppositeClassRankId = null, // クラスランクの名称を取得するために追加
                                BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN,                      // 自分のチーム
                                BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN)                   // 相手のチーム
        {
            yield return null;
        }

        /// <summary>
        /// The callback is accepted but not invoked.
        /// </summary>
        public IEnumerator Show(Action callback = null)
        {
            yield return null;
        }

        public void Destroy()
        {
            return;
        }
    }
}
