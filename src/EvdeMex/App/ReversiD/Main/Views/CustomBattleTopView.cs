/*
 * Builds the custom battle top screen shown outside an entry term. It has a join panel whose two
 * buttons lead to the entry list and the search content, a create panel whose button leads to
 * battle creation, and a reward view. Every button press goes through CreateUIButton, which sends
 * that button's fixed content value to the stored content callback. The join and create flags from
 * the status decide whether buttons are drawn in the disabled colour. Destroy frees the three
 * buttons and the reward view before the base teardown.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// TOP画面のView.
    /// </summary>
    public class CustomBattleTopView : AppDisplayObjectContainer
    {
        private Action<Content> mSelectContentCallback;
        private Action mPrizeCallback;

        private UIButton mRecommencButton;
        private UIButton mSearchButton;
        private UIButton mCreateButton;

        /// <summary>
        /// TOP画面のコンストラクタ.
        /// </summary>
        /// <param name="status">ステータス.</param>
        /// <param name="prize">報酬.</param>
        /// <param name="selectContentCallback">コンテンツへのコールバック.</param>
        /// <param name="prizeCallback">報酬のコールバック.</param>
        public CustomBattleTopView(ICustomBattleStatus status, IPrize prize,
            Action<Content> selectContentCallback,
            Action prizeCallback)
        {
            // Set before AddChildren because the reward view receives both values while it is
            // built.
            mSelectContentCallback = selectContentCallback;
            mPrizeCallback = prizeCallback;
            AddChildren(status, prize);
        }

        /// <summary>
        /// 報酬画面のプロパティ.
        /// </summary>
        /// <value>報酬画面.</value>
        public CustomBattleRewardView RewardView
        {
            get;
            private set;
        }

        /// <summary>
        /// 破棄処理.
        /// </summary>
        public override void Destroy()
        {
            mCreateButton.Destroy();
            mRecommencButton.Destroy();
            mSearchButton.Destroy();
            RemoveRewardView();
            base.Destroy();
        }

        private void AddChildren(ICustomBattleStatus status, IPrize prize)
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_TOP, "CustomBattleTopView");
            AddAsset(asset_mc);

            // CanJoin and CanCreate are read from the status once; the buttons are not updated if
            // the status changes later.
            AddJoinView(status.CanJoin);
            AddCreateView(status.CanCreate);
            AddRewardView(prize);
        }

        private void AddJoinView(bool canJson)
        {
            var join_mc = AsMovieClip(mAsset_mc, "join_mc");
            StitchedFrameView.AddStitchedFrameViewWithGuide("plate_guide", join_mc, ColorUtils.HexToColor(0xA61818), StitchedFrameView.WidthType.FULL, false);

            mRecommencButton = CreateUIButton(join_mc, "recommend_btn", Content.CUSTOM_BATTLE_ENTRY_LIST);
            mSearchButton = CreateUIButton(join_mc, "search_btn", Content.CUSTOM_BATTLE_SEARCH);

            // Without join permission, both buttons are drawn in the disabled colour, and the
            // handlers from CreateUIButton stay attached.
            if (!canJson)
            {
                mSearchButton.DefaultColor = UIButton.DISABLED_COLOR;
                mRecommencButton.DefaultColor = UIButton.DISABLED_COLOR;

                mSearchButton.Enabled = mRecommencButton.Enabled = true;
            }

        }

        private void AddCreateView(bool canCreate)
        {
            var create_mc = AsMovieClip(mAsset_mc, "create_mc");
            StitchedFrameView.AddStitchedFrameViewWithGuide("plate_guide", create_mc, ColorUtils.HexToColor(0x143E6F), StitchedFrameView.WidthType.FULL, false);

            mCreateButton = CreateUIButton(create_mc, "create_battle_btn", Content.CUSTOM_BATTLE_CREATE);

            // The create button gets the same treatment when creation isn't allowed.
            if (!canCreate)
            {
                mCreateButton.DefaultColor = UIButton.DISABLED_COLOR;
                mCreateButton.Enabled = true;
            }
        }

        private void AddRewardView(IPrize prize)
        {
            // Gets the same callbacks as the buttons, so reward presses reach the same caller.
            RewardView = new CustomBattleRewardView(AsMovieClip(mAsset_mc, "reward_mc"), prize, mSelectContentCallback, mPrizeCallback);
            mAsset_mc.addChild(RewardView);
        }

        private void RemoveRewardView()
        {
            if (RewardView != null)
            {
                RewardView.Destroy();
                mAsset_mc.removeChild(RewardView);
                RewardView = null;
            }
        }

        /// <summary>
        /// The content value is captured separately for each button, so each press sends the
        /// content that button was created with; the callback field itself is read at press time.
        /// </summary>
        private UIButton CreateUIButton(MovieClip target_mc, string btnName, Content content)
        {
            var btn = new UIShiftDownButton(
                AsMovieClip(target_mc, btnName),
                (sender) =>
                {
                    mSelectContentCallback(content);
                }
            );
            return btn;
        }
    }
}
