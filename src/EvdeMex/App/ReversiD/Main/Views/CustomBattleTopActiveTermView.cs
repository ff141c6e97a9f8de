/*
 * Shows the custom battle top screen while a battle's entry term is running: a stitched frame
 * plate, the participating cell and a reward view. The frame colour and board frame depend on
 * whether the player is the promoter. The constructor stores both callbacks before building
 * children, because the reward view receives them at creation and the cell's press handler calls
 * the content callback. Destroy removes the cell and the reward view before the base teardown.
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
    /// カスタムバトルTOP参加期間中の画面.
    /// </summary>
    public class CustomBattleTopActiveTermView : AppDisplayObjectContainer
    {
        /// <summary>
        /// 各コンテンツへのコールバック.
        /// </summary>
        private Action<Content> mSelectContentCallback;
        /// <summary>
        /// 報酬のコールバック.
        /// </summary>
        private Action mPrizeCallback;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="isPromoter">主催かどうか.</param>
        /// <param name="status">ステータス.</param>
        /// <param name="prize">報酬.</param>
        /// <param name="selectContentCallback">コンテンツへのコールバック.</param>
        /// <param name="prizeCallback">報酬のコールバック.</param>
        public CustomBattleTopActiveTermView(bool isPromoter, ICustomBattleStatus status, IPrize prize,
            Action<Content> selectContentCallback,
            Action prizeCallback)
        {
            // Stored before AddChildren so that AddRewardView hands these values to the reward
            // view rather than null.
            mSelectContentCallback = selectContentCallback;
            mPrizeCallback = prizeCallback;
            AddChildren(isPromoter, status, prize);
        }

        /// <summary>
        /// 報酬表示画面のプロパティ.
        /// </summary>
        /// <value>報酬画面.</value>
        public CustomBattleRewardView RewardView
        {
            get;
            private set;
        }

        /// <summary>
        /// 参加しているCELLのプロパティ.
        /// </summary>
        /// <value>参加CELL.</value>
        public CustomBattleCell Cell
        {
            get;
            private set;
        }

        /// <summary>
        /// 破棄処理.
        /// </summary>
        public override void Destroy()
        {
            RemoveCell();
            RemoveRewardView();
            base.Destroy();
        }

        private void AddChildren(bool isPromoter, ICustomBattleStatus status, IPrize prize)
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_TOP, "CustomBattleTopActiveTermView");
            AddAsset(asset_mc);

            AddStitchedFrame(isPromoter);
            AddCell();
            AddRewardView(prize);
        }

        private void AddStitchedFrame(bool isPromoter)
        {
            var plate_mc = AsMovieClip(mAsset_mc, "plate_mc");
            // The frame colour is picked from two hex values according to isPromoter.
            StitchedFrameView.AddStitchedFrameViewWithGuide("plate_guide", plate_mc, ColorUtils.HexToColor(isPromoter ? 0x143E6F : 0xA61818), StitchedFrameView.WidthType.FULL, false);
            var board_mc = AsMovieClip(plate_mc, "board_mc");
            // The board clip shows frame 2 for the promoter and frame 1 otherwise.
            board_mc.gotoAndStop(isPromoter ? 2 : 1);
        }

        private void AddCell()
        {
            Cell = new CustomBattleCell();
            // The offsets are added to the cell's initial position, moving it 115 down and 25
            // right.
            Cell.y += 115;
            Cell.x += 25;
            // Pressing anywhere on the cell asks for the battle term content through the stored
            // content callback.
            UIShiftDownButton.Create(
                Cell.Asset,
                (sender) =>
                {
                    mSelectContentCallback(Content.CUSTOM_BATTLE_BATTLE_TERM);
                }
            );
            mAsset_mc.addChild(Cell);
        }

        private void AddRewardView(IPrize prize)
        {
            RewardView = new CustomBattleRewardView(AsMovieClip(mAsset_mc, "reward_mc"), prize, mSelectContentCallback, mPrizeCallback);
            mAsset_mc.addChild(RewardView);
        }

        private void RemoveCell()
        {
            // The cell is destroyed, detached and nulled; the null check makes a repeated call a
            // no-op.
            if (Cell != null)
            {
                Cell.Destroy();
                mAsset_mc.removeChild(Cell);
                Cell = null;
            }
        }

        private void RemoveRewardView()
        {
            // Same teardown order as RemoveCell, applied to the reward view.
            if (RewardView != null)
            {
                RewardView.Destroy();
                mAsset_mc.removeChild(RewardView);
                RewardView = null;
            }
        }
    }
}
