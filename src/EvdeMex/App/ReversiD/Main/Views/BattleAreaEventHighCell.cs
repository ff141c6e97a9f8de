/*
 * Larger variant of the event cell: it loads the EventHighCell asset, asks for the banner bundle
 * with an "_l" suffix, and moves the duration view (448 instead of 230) and recommend label (146
 * instead of 50) down to fit the taller layout.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    using AppDisplayObjectContainer = EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer;

    public class BattleAreaEventHighCell : BattleAreaEventCell
    {
        public BattleAreaEventHighCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EventHighCell");
        }

        protected override string GetBannerId()
        {
            // Appends to the base bundle id, so an area whose base id is "abc" loads "abc_l".
            return base.GetBannerId() + "_l";
        }

        protected override float GetDurationViewY()
        {
            return 448;
        }

        protected override float GetRecommendRuleLabelY()
        {
            return 146;
        }
    }
}
