/*
 * Builds the entry-period lobby for the promoter of a custom battle. It follows the member version
 * but adds an admin list and no cancel button. The share and member-list callbacks are stored
 * before AddChildren, which loads the asset, adds the ticker, admin list, rule list and two
 * buttons, and then calls Layout. Layout aligns both buttons to the bottom of the rule list.
 */
using System;

using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 大会中開催者
    /// </summary>
    public class CustomBattleEntryTermPromoterView
        : AbstractCustomBattleTermView
    {

        /// <summary>
        /// 大会中開催者
        /// </summary>
        public CustomBattleEntryTermPromoterView(Main.Interfaces.ICustomBattleArea area,
                                                 Action<UIButton> shareCallback,
                                                 Action<UIButton> memberListCallback)
            : base(area)
        {
            mShareButtonCallback = shareCallback;
            mMemberListButtonCallback = memberListCallback;

            // 子供を足す
            AddChildren();
        }

        protected override void Layout()
        {
            base.Layout();

            // Only the rule list's bottom edge decides the button position; the admin list does
            // not enter into it.
            mShareButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
            mMemberListButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleEntryTermPromoterView");
            asset.stopAll();
            AddAsset(asset);

            AddTicker();
            AddAdminList();
            AddRuleList();
            AddShareButton();
            AddMemberListButton();

            // Runs after all children are added, because Layout reads the rule list and both
            // buttons.
            Layout();
        }
    }

}
