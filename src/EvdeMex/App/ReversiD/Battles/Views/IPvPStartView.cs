/*
 * PvP start-screen contract. Build is a coroutine that takes both sides' tribes, names, official
 * flags and portrait textures. Show plays the screen and can run a callback, and Destroy removes
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public interface IPvPStartView
    {
        /// <summary>
        /// Only the first eight arguments are required. The rest default to UNKNOWN, null or 0, so
        /// callers in modes without class match, ranking, win streak or team data can leave them
        /// out.
        /// </summary>
        IEnumerator Build(
            Tribe playerTribe,
            Tribe opponentTribe,
            string playerName,
            string opponentName,
            bool isPlayerOfficial,
            bool isOpponentOfficial,
            Texture2D tex_player,
            Texture2D tex_opposite,
            PvPType pvpType = PvPType.UNKNOWN,
            string playerClassMatchId = null,
            string bossClassMatchId = null,
            int playerContinuousWinCount = 0,
            int playerRanking = 0,
            int opponentContinuousWinCount = 0,
            int opponentRanking = 0,
            string playerClassRankId = null,
            string oppositeClassRankId = null,
            BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN,
            BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN 
        );

        IEnumerator Show( Action callback = null );

        void Destroy();
    }
}
