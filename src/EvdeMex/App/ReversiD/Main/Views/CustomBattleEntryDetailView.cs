/*
 * Builds the detail screen a player sees during entry for a custom battle. The constructor stores
 * the share and member-list callbacks in base-class fields, then AddChildren loads the SWF asset
 * with its animations stopped. It adds the ticker, rule list and the two buttons, and finally
 * calls Layout. Layout puts both buttons directly under the rule list, so their position follows
 * the rule list's height.
 */
using System;
using System.Collections.Generic;

using pumpkin.text;
using pumpkin.display;
using pumpkin.swf;

using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views
{

    /// <summary>
    /// 大会/対戦中ロビー
    /// </summary>
    public class CustomBattleEntryDetailView
        : AbstractCustomBattleTermView
    {

        /// <summary>
        /// 大会/対戦中ロビー
        /// </summary>
        public CustomBattleEntryDetailView(Main.Interfaces.ICustomBattleArea area,
                                           Action<UIButton> shareCallback,
                                           Action<UIButton> memberListCallback)
            : base(area)
        {
            // Assigned before AddChildren, which is where the share and member-list buttons are
            // added.
            mShareButtonCallback = shareCallback;
            mMemberListButtonCallback = memberListCallback;

            // 子供を足す
            AddChildren();
        }

        /// <summary>
        /// ADVティッカーの更新
        /// </summary>
        /// <param name="tickerList">Ticker list.</param>
        public void UpdateTicker(List<ITicker> tickerList)
        {
            // Hands the whole list to the ticker clip created by AddTicker, so this must be called
            // only after construction.
            mTicker_mc.StartRotation(tickerList);
        }

        protected override void Layout()
        {
            base.Layout();

            // Both buttons share the same y, the bottom edge of the rule list, and so move down as
            // the rule list grows.
            mShareButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
            mMemberListButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            // 大会メンバー/参加者
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleEntryDetailView");
            asset.stopAll();
            AddAsset(asset);

            AddTicker();
            AddRuleList();
            AddShareButton();
            AddMemberListButton();

            // Run once all children exist, because it reads the rule list and the two buttons.
            Layout();
        }
    }

}
