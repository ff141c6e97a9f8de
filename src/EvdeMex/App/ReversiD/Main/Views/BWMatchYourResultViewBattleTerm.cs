/*
 * Battle-term version of the personal result view. After the base content is built, two reward
 * panels are stacked in the base class's mDetail_mc: today's at y 3 and the running total at y
 * 225. SetToday and SetTotal forward data to the matching panel, with the total panel receiving
 * false as its third argument. Destroy tears down both panels before the base teardown runs.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using Zenject;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BWMatchYourResultViewBattleTerm : AbstractBWMatchYourResultView
    {
        private BWMatchYourResultViewRewards mTodayRewards_mc;
        private BWMatchYourResultViewRewards mTotalRewards_mc;

        public BWMatchYourResultViewBattleTerm(MovieClip asset_mc, BWMatchTeam team, string teamName)
            : base(asset_mc, team, teamName)
        {
            AddChildren(team, teamName);
        }

        /// <summary>
        /// Each panel is destroyed and detached from mDetail_mc before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            if (mTodayRewards_mc != null)
            {
                mTodayRewards_mc.Destroy();
                mDetail_mc.removeChild(mTodayRewards_mc);
                mTodayRewards_mc = null;
            }

            if (mTotalRewards_mc != null)
            {
                mTotalRewards_mc.Destroy();
                mDetail_mc.removeChild(mTotalRewards_mc);
                mTotalRewards_mc = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Valid only between construction and Destroy, since Destroy clears the panel field; the
        /// optional callback is passed through unchanged.
        /// </summary>
        public void SetToday(
            int winCount, List<ImmutableRewardModel> rewards, Action<RewardThumbnail> callback = null)
        {
            mTodayRewards_mc.SetToday(winCount, rewards, callback);
        }

        public void SetTotal(int winCount, List<int> needWinCounts)
        {
            // This view always passes false as the panel's third argument.
            mTotalRewards_mc.SetTotal(winCount, needWinCounts, false);
        }

        /// <summary>
        /// The base content is built first, then the panels are added to mDetail_mc, with the later
        /// panel placed 222 units below the first.
        /// </summary>
        protected override void AddChildren(BWMatchTeam team, string teamName)
        {
            base.AddChildren(team, teamName);
            mTodayRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
            mDetail_mc.addChild(mTodayRewards_mc);
            mTodayRewards_mc.y = 3.0f;

            mTotalRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
            mDetail_mc.addChild(mTotalRewards_mc);
            mTotalRewards_mc.y = 225.0f;
        }
    }
}
