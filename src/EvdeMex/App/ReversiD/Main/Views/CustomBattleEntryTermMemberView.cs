/*
 * Builds the entry-period lobby for a member of a custom battle. It is like the entry detail
 * screen, with an extra cancel button. The share, member-list and cancel callbacks are stored in
 * base fields before AddChildren loads the asset and adds the ticker, rule list and three buttons.
 * Layout then places the share and member-list buttons below the rule list and the cancel button
 * below those.
 */
using System;

using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 大会中メンバー.
    /// </summary>
    public class CustomBattleEntryTermMemberView
        : AbstractCustomBattleTermView
    {
        /// <summary>
        /// 大会中メンバー.
        /// </summary>
        public CustomBattleEntryTermMemberView(Main.Interfaces.ICustomBattleArea area,
                                               Action<UIButton> shareCallback,
                                               Action<UIButton> memberListCallback,
                                               Action<UIButton> cancelCallback)
            : base(area)
        {
            mShareButtonCallback = shareCallback;
            mMemberListButtonCallback = memberListCallback;
            // The cancel callback must be set here too, since AddCancelButton runs inside
            // AddChildren.
            mCancelButtonCallback = cancelCallback;

            // 子供を足す
            AddChildren();
        }

        protected override void Layout()
        {
            base.Layout();

            mShareButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
            mMemberListButton.SetY(mRuleListView_mc.y + mRuleListView_mc.height);
            // Positioned from the member-list button's asset after that button has been moved, so
            // this line must stay after the SetY calls above it.
            mCancelButton.SetY(mMemberListButton.Asset.y + mMemberListButton.Asset.height);
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CustomBattleEntryTermMemberView");
            asset.stopAll();
            AddAsset(asset);

            AddTicker();
            AddRuleList();
            AddShareButton();
            AddMemberListButton();
            AddCancelButton();

            // Called last so every button and the rule list exist before positions are computed.
            Layout();
        }

    }

}
