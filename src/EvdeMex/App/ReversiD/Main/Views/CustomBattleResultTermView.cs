/*
 * Result-term panel for a custom battle that shows a plate, a top-3 list and a rule list from the
 * shared term-view base. A ranking callback supplied by the caller is handed to the top-3 list.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattleResultTermView : AbstractCustomBattleTermView
    {
        private Action mRankingCallback;

        public CustomBattleResultTermView(ICustomBattleArea area, Action rankingCallback) : base(area)
        {
            // The callback must be stored before AddChildren, which passes it to AddTop3List.
            mRankingCallback = rankingCallback;
            AddChildren();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleResultTermView");
            // The asset clip is stopped before the plate and lists are added onto it in this
            // order.
            mc.stopAll();
            AddAsset(mc);
            AddPlate();
            AddTop3List(mRankingCallback);
            AddRuleList();
        }
    }
}
