/*
 * Builds the in-battle lobby screen for a custom battle. The constructor keeps the ranking
 * callback, loads the SWF asset with its animations stopped, and adds a ticker plate, a top-3 list
 * wired to that callback, and the rule list.
 */
using System;

using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{

    /// <summary>
    /// 大会/対戦中ロビー
    /// </summary>
    public class CustomBattleBattleTermView
        : AbstractCustomBattleTermView
    {
        Action mRankingCallback;

        /// <summary>
        /// 大会/対戦中ロビー
        /// </summary>
        public CustomBattleBattleTermView(Main.Interfaces.ICustomBattleArea area, Action rankingCallback)
            : base(area)
        {
            // Stored before AddChildren runs, because AddTop3List reads this field when the list
            // is built.
            mRankingCallback = rankingCallback;

            // 子供を足す
            AddChildren();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleBattleTermView");
            asset.stopAll();
            AddAsset(asset);

            AddPlateWithTicker();
            AddTop3List(mRankingCallback);
            AddRuleList();
        }

    }

}
