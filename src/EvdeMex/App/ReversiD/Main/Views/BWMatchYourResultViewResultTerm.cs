/*
 * Result-term version of the personal result view. It holds only a total reward panel, added to
 * the base class's mDetail_mc at y 2. SetTotal forwards the win count and thresholds to that panel
 * with true as the third argument. Destroy removes the panel before the base teardown runs.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Views;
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
    public class BWMatchYourResultViewResultTerm : AbstractBWMatchYourResultView
    {
        private BWMatchYourResultViewRewards mTotalRewards_mc;

        public BWMatchYourResultViewResultTerm(MovieClip asset_mc, BWMatchTeam team, string teamName)
            : base(asset_mc, team, teamName)
        {
            AddChildren(team, teamName);
        }

        public override void Destroy()
        {
            // The panel is destroyed and detached from mDetail_mc before base.Destroy runs, and
            // the field is then nulled.
            if (mTotalRewards_mc != null)
            {
                mTotalRewards_mc.Destroy();
                mDetail_mc.removeChild(mTotalRewards_mc);
                mTotalRewards_mc = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Valid only until Destroy, which clears the panel field.
        /// </summary>
        public void SetTotal(int winCount, List<int> needWinCounts)
        {
            // This view always passes true as the panel's third argument.
            mTotalRewards_mc.SetTotal(winCount, needWinCounts, true);
        }

        protected override void AddChildren(BWMatchTeam team, string teamName)
        {
            // The base content is built first so the panel can be added into mDetail_mc.
            base.AddChildren(team, teamName);

            mTotalRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
            mDetail_mc.addChild(mTotalRewards_mc);
            mTotalRewards_mc.y = 2.0f;
        }
    }
}
