/*
 * Builds a white-versus-black team gauge on a SWF asset. The constructor inserts the custom piece
 * clips into the gauge containers and wires the ranking and leader buttons, while callers supply
 * callbacks, leader labels, the team marker and win counts through separate setters. SetWinCounts
 * rebuilds the two count displays and starts a tween that reveals each side's gauge in proportion
 * to its share of wins while counting the numbers up. When the tween completes, an effect clip is
 * placed at the boundary between the gauges and looped by a per-frame coroutine, and the top clip
 * is shaken for one frame. Destroy stops the tween and the effect coroutine and then tears down
 * the labels, counts and buttons.
 */
using System.Collections;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BWMatchVSGaugeView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Swf names passed to LinkageSWF when creating the "Piece_W" and "Piece_B" clips in
        /// AddChildren.
        /// </summary>
        private string[] mCustomSwfName;
        private UIShiftDownButton mRanking_btn;
        private System.Action mRankingCallback;

        private System.Action<BWMatchTeam> mLeaderCallback;

        /// <summary>
        /// Parent of both gauges, the effect clip and the piece containers; ShakeTop moves it as a
        /// whole.
        /// </summary>
        private MovieClip mTop_mc; //gauge + meat
        private MovieClip mEffect_mc;
        /// <summary>
        /// Kept so Destroy can stop the PlayEffect coroutine, whose loop never ends by itself.
        /// </summary>
        private IEnumerator mPlayEffectTask;
        /// <summary>
        /// Also works as a liveness flag: Destroy nulls it, and the tween's OnComplete returns
        /// early when it is null, so no effect starts after teardown.
        /// </summary>
        private Tween mGaugeAnimTween;

        private BWMatchFriendLabel mWhiteLeader_mc;
        private BWMatchFriendLabel mBlackLeader_mc;
        private UIShiftDownButton mWhiteLeader_btn;
        private UIShiftDownButton mBlackLeader_btn;

        private BitmapFontDisplay mWhiteWinCount_mc;
        private BitmapFontDisplay mBlackWinCount_mc;
        /// <summary>
        /// Boxes reused on every animated update, so the text is laid out in the same area it was
        /// created in.
        /// </summary>
        private Rect mWhiteWinCountRect;
        private Rect mBlackWinCountRect;

        public BWMatchVSGaugeView(MovieClip asset_mc, string[] customSwfName)
            : base(asset_mc)
        {
            mCustomSwfName = customSwfName;

            AddChildren();
        }

        public override void Destroy()
        {
            mRankingCallback = null;
            if (mRanking_btn != null) mRanking_btn.Destroy();
            // Nulling the field is what makes a late OnComplete bail out instead of touching the
            // effect clip.
            if (mGaugeAnimTween != null)
            {
                mGaugeAnimTween.Stop();
                mGaugeAnimTween = null;
            }

            if (mPlayEffectTask != null)
            {
                UnityUtils.StopCoroutine(mPlayEffectTask);
                mPlayEffectTask = null;
            }
            // Labels and counts are removed from their parents before the buttons that host the
            // labels are destroyed.
            RemoveLeaders();
            RemoveWinCounts();
            mLeaderCallback = null;
            if (mWhiteLeader_btn != null) mWhiteLeader_btn.Destroy();
            if (mBlackLeader_btn != null) mBlackLeader_btn.Destroy();
        }

        /// <summary>
        /// A null callback makes ranking taps do nothing, because the button handler checks for
        /// null at tap time.
        /// </summary>
        public void SetEntryCallback(System.Action rankingCallback)
        {
            mRankingCallback = rankingCallback;
        }

        /// <summary>
        /// Any previous labels are removed first, so repeated calls replace rather than stack. On
        /// each side the placeholder shows only when the leader is null; otherwise a label goes
        /// inside that side's leader button at the placeholder's coordinates. Example: white null
        /// and black set leaves the white placeholder visible and puts a black label where the
        /// black placeholder sits.
        /// </summary>
        public void SetLeaders(IUser whiteLeader, IUser blackLeader)
        {
            RemoveLeaders();

            MovieClip whiteLeader_btn = AsMovieClip(mAsset_mc, "w_leader_btn");
            MovieClip whitePlaceholder_mc = AsMovieClip(whiteLeader_btn, "placeholder");
            whitePlaceholder_mc.visible = whiteLeader == null;
            if (whiteLeader != null)
            {
                mWhiteLeader_mc = new BWMatchFriendLabel(whiteLeader, BWMatchTeam.W);
                whiteLeader_btn.addChild(mWhiteLeader_mc);
                mWhiteLeader_mc.x = whitePlaceholder_mc.x;
                mWhiteLeader_mc.y = whitePlaceholder_mc.y;
            }

            MovieClip blackLeader_btn = AsMovieClip(mAsset_mc, "b_leader_btn");
            MovieClip blackPlaceholder_mc = AsMovieClip(blackLeader_btn, "placeholder");
            blackPlaceholder_mc.visible = blackLeader == null;
            if (blackLeader != null)
            {
                mBlackLeader_mc = new BWMatchFriendLabel(blackLeader, BWMatchTeam.B);
                blackLeader_btn.addChild(mBlackLeader_mc);
                mBlackLeader_mc.x = blackPlaceholder_mc.x;
                mBlackLeader_mc.y = blackPlaceholder_mc.y;
            }
        }

        /// <summary>
        /// The handler receives W or B depending on which leader button was tapped.
        /// </summary>
        public void SetLeaderCallback(System.Action<BWMatchTeam> leaderCallback)
        {
            mLeaderCallback = leaderCallback;
        }

        /// <summary>
        /// Both displays are recreated showing 0 and then counted up to the given values by
        /// StartGaugeAnimation.
        /// </summary>
        public void SetWinCounts(int whiteWinCount, int blackWinCount)
        {
            RemoveWinCounts();

            float font = 78.0f;
            // Rect is a struct, so the black box is an independent copy with the same 270x65 size
            // and y of 166, shifted only to x 670.
            mWhiteWinCountRect = new Rect(85.0f, 166.0f, 270.0f, 65.0f);
            mWhiteWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(mAsset_mc, 0, font, mWhiteWinCountRect);
            mBlackWinCountRect = mWhiteWinCountRect;
            mBlackWinCountRect.x = 670.0f;
            mBlackWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(mAsset_mc, 0, font, mBlackWinCountRect);

            StartGaugeAnimation(whiteWinCount, blackWinCount);
        }

        /// <summary>
        /// Any team value other than W or B hides both markers.
        /// </summary>
        public void SetTeam(BWMatchTeam team)
        {
            MovieClip w_you_mc = AsMovieClip(mAsset_mc, "w_you");
            MovieClip b_you_mc = AsMovieClip(mAsset_mc, "b_you");
            w_you_mc.visible = team == BWMatchTeam.W;
            b_you_mc.visible = team == BWMatchTeam.B;
        }

        private void AddChildren()
        {
            mTop_mc = AsMovieClip(mAsset_mc, "top_mc");
            mEffect_mc = AsMovieClip(mTop_mc, "gauge_effect");
            // Held stopped until PlayEffect steps its frames by hand.
            mEffect_mc.stopAll();

            MovieClip whiteMeat_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_W");
            MovieClip whiteContainer_mc = AsMovieClip(mTop_mc, "w_container");
            whiteContainer_mc.addChild(whiteMeat_mc);

            MovieClip blackMeat_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_B");
            MovieClip blackContainer_mc = AsMovieClip(mTop_mc, "b_container");
            blackContainer_mc.addChild(blackMeat_mc);

            MovieClip entry = AsMovieClip(mAsset_mc, "ranking_btn");
            // Each lambda reads the callback field when tapped, so the callbacks can be set or
            // cleared after construction.
            mRanking_btn = new UIShiftDownButton(entry, (sender) =>
            {
                if (mRankingCallback != null) mRankingCallback();
            });

            // These are the same clips SetLeaders adds labels into, so a leader label sits inside
            // its tappable button.
            MovieClip w_history_btn = AsMovieClip(mAsset_mc, "w_leader_btn");
            mWhiteLeader_btn = new UIShiftDownButton(w_history_btn, (sender) =>
            {
                if (mLeaderCallback != null) mLeaderCallback(BWMatchTeam.W);
            });

            MovieClip b_history_btn = AsMovieClip(mAsset_mc, "b_leader_btn");
            mBlackLeader_btn = new UIShiftDownButton(b_history_btn, (sender) =>
            {
                if (mLeaderCallback != null) mLeaderCallback(BWMatchTeam.B);
            });
        }

        private void RemoveLeaders()
        {
            if (mWhiteLeader_mc != null)
            {
                mWhiteLeader_mc.Destroy();
                // The label is detached from the leader button it was added to, not from
                // mAsset_mc.
                mWhiteLeader_mc.parent.removeChild(mWhiteLeader_mc);
                mWhiteLeader_mc = null;
            }
            if (mBlackLeader_mc != null)
            {
                mBlackLeader_mc.Destroy();
                mBlackLeader_mc.parent.removeChild(mBlackLeader_mc);
                mBlackLeader_mc = null;
            }
        }

        private void RemoveWinCounts()
        {
            if (mWhiteWinCount_mc != null)
            {
                mWhiteWinCount_mc.Destroy();
                // Removed from mAsset_mc, the parent the factory was given when the display was
                // created.
                mAsset_mc.removeChild(mWhiteWinCount_mc);
                mWhiteWinCount_mc = null;
            }
            if (mBlackWinCount_mc != null)
            {
                mBlackWinCount_mc.Destroy();
                mAsset_mc.removeChild(mBlackWinCount_mc);
                mBlackWinCount_mc = null;
            }
        }

        private void StartGaugeAnimation(int whiteWinCount, int blackWinCount)
        {
            mEffect_mc.visible = false;

            MovieClip whiteGuage_mc = AsMovieClip(mTop_mc, "w_gauge_mc");
            MovieClip blackGuage_mc = AsMovieClip(mTop_mc, "b_gauge_mc");
            // Both gauges stay hidden until the tween's OnStart fires.
            whiteGuage_mc.visible = blackGuage_mc.visible = false;

            int total = whiteWinCount + blackWinCount;
            // Zero total wins gives 0.5 so each side fills half and no division by zero occurs; 3
            // white and 1 black wins give 0.75.
            float winRatio = total == 0 ? 0.5f : (float)whiteWinCount / (float)total;
            var whiteMask = new Rect(0, 0, whiteGuage_mc.width, whiteGuage_mc.height);
            // The white mask moves from -width toward 0 and the black mask from 0 toward -width.
            // With ratio 0.75 and width 400, at v = 1 white's mask x is Lerp(-400, 0, 0.75) = -100
            // and black's is Lerp(0, -400, 0.25) = -100.
            float whiteMaskMinX = -whiteGuage_mc.width;
            float whiteMaskMaxX = 0;
            var blackMask = new Rect(0, 0, blackGuage_mc.width, blackGuage_mc.height);
            float blackMaskMinX = 0;
            float blackMaskMaxX = -blackGuage_mc.width;

            mGaugeAnimTween = Tween.Create(0.0f, 1.0f, 0.7f, 0.2f, Easing.easeInExpo)
                .OnStart(() =>
                {
                    whiteGuage_mc.visible = blackGuage_mc.visible = true;
                })
                .OnUpdate((v) =>
                {
                    whiteMask.x = Mathf.Lerp(whiteMaskMinX, whiteMaskMaxX, v * winRatio);
                    blackMask.x = Mathf.Lerp(blackMaskMinX, blackMaskMaxX, v * (1.0f - winRatio));
                    whiteGuage_mc.clipRect = whiteMask;
                    blackGuage_mc.clipRect = blackMask;

                    // Counts are truncated while rising, and Min keeps them from passing the final
                    // value; 7 wins at v = 0.5 shows 3.
                    int whiteValue = Mathf.Min((int)Mathf.Lerp(0, whiteWinCount, v), whiteWinCount);
                    int blackValue = Mathf.Min((int)Mathf.Lerp(0, blackWinCount, v), blackWinCount);
                    BitmapFontDisplayFactory.UpdateValue(
                        mWhiteWinCount_mc, whiteValue + "W", mWhiteWinCountRect);
                    BitmapFontDisplayFactory.UpdateValue(
                        mBlackWinCount_mc, blackValue + "W", mBlackWinCountRect);
                })
                .OnComplete(() =>
                {
                    if (mGaugeAnimTween == null) return;
                    mEffect_mc.visible = true;
                    // The effect sits where white's share ends: gauge x 100, width 400 and ratio
                    // 0.75 put it at 400.
                    mEffect_mc.x = whiteGuage_mc.x + whiteGuage_mc.width * winRatio;
                    mPlayEffectTask = PlayEffect();
                    UnityUtils.StartCoroutine(mPlayEffectTask);

                    UnityUtils.StartCoroutine(ShakeTop());
                });
            mGaugeAnimTween.Play();

            // The sound starts on its own timer, 0.4 seconds after this call, independent of the
            // tween.
            UnityUtils.StartCoroutine(PlaySE());
        }

        private IEnumerator PlaySE()
        {
            yield return new WaitForSeconds(0.4f);
            AudioManager.PlayAudioEvent("sfx_sys065_s");
        }

        private IEnumerator ShakeTop()
        {
            if (mTop_mc == null) yield break;
            // Lifts the top clip by 4 units for a single frame, then restores it.
            mTop_mc.y = -4.0f;
            yield return null;
            mTop_mc.y = 0.0f;
        }

        /// <summary>
        /// Plays frames 1 through totalFrames once, then whenever the last frame is reached jumps
        /// back to the "loop" label. It advances one frame per update until the coroutine is
        /// stopped.
        /// </summary>
        private IEnumerator PlayEffect()
        {
            if (mEffect_mc == null) yield break;
            mEffect_mc.gotoAndStop(1);
            for (;;)
            {
                if (mEffect_mc.currentFrame == mEffect_mc.totalFrames)
                {
                    mEffect_mc.gotoAndStop("loop");
                }
                else
                {
                    mEffect_mc.gotoAndStop(mEffect_mc.currentFrame + 1);
                }
                yield return null;
            }
        }
    }
}
