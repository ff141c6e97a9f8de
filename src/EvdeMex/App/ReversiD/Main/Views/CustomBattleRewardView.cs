/*
 * Reward section of the custom battle screen, wrapping an existing asset clip. The history button
 * always requests the CUSTOM_BATTLE_REPORT_LIST content, and the reward button calls the prize
 * callback. UpdateRewardButton refreshes the reward button from a prize: its frame, enabled state,
 * lock overlay, tint and closed box, plus a reset-time label when the prize is disabled.
 * StartOpenPrizeBoxAnimation is a coroutine that switches the box to its open frame.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattleRewardView : AppDisplayObjectContainer
    {
        private UIButton mHistoryButton;
        private UIButton mRewardButton;
        private Action<Content> mSelectContentCallback;
        private Action mPrizeCallback;
        private MovieClip mRewardLock_mc;
        private MovieClip mReward_btn;

        public CustomBattleRewardView(MovieClip asset_mc, IPrize prize,
            Action<Content> selectContentCallback,
            Action prizeCallback
            ) : base(asset_mc)
        {
            mSelectContentCallback = selectContentCallback;
            mPrizeCallback = prizeCallback;
            AddRewardView(prize);
        }

        public override void Destroy()
        {
            mHistoryButton.Destroy();
            if (mRewardButton != null)
            {
                mRewardButton.Destroy();
            }
        }

        public IEnumerator StartOpenPrizeBoxAnimation()
        {
            // The box opens 0.1 s after the coroutine starts. The 0.3 s that follows lets a caller
            // yielding on this coroutine resume about 0.4 s after starting.
            yield return new WaitForSeconds(0.1f);
            AnimatePrizeBox(true);
            yield return new WaitForSeconds(0.3f);
        }

        public void UpdateRewardButton(IPrize prize)
        {
            // Frames start at 1 while levels start at 0, so level 0 shows frame 1.
            mReward_btn.gotoAndStop(prize.Level + 1);
            mRewardButton.Enabled = !prize.IsDisabled;
            mRewardLock_mc.visible = prize.IsDisabled;
            // An empty prize only dims the button's tint. A disabled prize also turns off input
            // and shows the lock overlay.
            mRewardButton.UpdateNormalColor(prize.IsEmpty ? UIButton.DISABLED_COLOR : UIButton.DEFAULT_COLOR);
            AnimatePrizeBox(false);
            if (prize.IsDisabled)
            {
                AddResetTimeText(prize.ResetTime);
            }
        }

        private void AddRewardView(IPrize prize)
        {
            StitchedFrameView.AddStitchedFrameViewWithGuide(
                "plate_guide", mAsset_mc, ColorUtils.HexToColor(0x536E18),
                StitchedFrameView.WidthType.FULL, false);
            mHistoryButton = new UIShiftDownButton(
                AsMovieClip(mAsset_mc, "history_btn"),
                sender =>
                {
                    mSelectContentCallback(Content.CUSTOM_BATTLE_REPORT_LIST);
                }
            );
            SetRewardButton(prize);
        }

        private void SetRewardButton(IPrize prize)
        {
            mReward_btn = AsMovieClip(mAsset_mc, "reward_btn");
            // The lock clip is moved from the button onto the root asset.
            mRewardLock_mc = AsMovieClip(mReward_btn, "lock_mc");
            mAsset_mc.addChild(mRewardLock_mc);
            // The button's offset is added to the lock clip's position to keep it in place after
            // the move. A lock at (10, 5) inside a button at (100, 200) ends at (110, 205).
            mRewardLock_mc.x = mRewardLock_mc.x + mReward_btn.x;
            mRewardLock_mc.y = mRewardLock_mc.y + mReward_btn.y;
            mRewardButton = new UIShiftDownButton(
                mReward_btn,
                sender =>
                {
                    mPrizeCallback();
                }
            );
            // This runs only after mReward_btn, mRewardLock_mc and mRewardButton are all assigned,
            // because UpdateRewardButton uses all three.
            UpdateRewardButton(prize);
        }

        protected void AddResetTimeText(double resetTime)
        {
            var format = ReversidText.CreateFormat(
                ReversidText.FONT_NUMBER,
                ReversidText.COLOR_CLASS_GOLD_LIGHT,
                30, TextFieldAlign.CENTER,
                false, 1.2f);
            var tf = ReversidText.CreateField(format);
            // The label is formatted from the Unix timestamp and added to the lock overlay, so it
            // shows only while the lock is visible.
            tf.text = DateTimeUtils.Format24LongFromUnixTime(resetTime, true);
            tf.x = 440f;
            tf.y = 55f;
            mRewardLock_mc.addChild(tf);
        }

        private void AnimatePrizeBox(bool isOpen)
        {
            var base_mc = AsMovieClip(mReward_btn, "base_mc");
            // Frame 2 is the open box and frame 1 the closed one. base_mc is looked up again on
            // every call.
            base_mc.gotoAndStop(isOpen ? 2 : 1);
        }

    }
}
