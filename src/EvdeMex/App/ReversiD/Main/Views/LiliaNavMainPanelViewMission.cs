/*
 * Wraps one mission clip and picks its look by frame: frame 1 is uncompleted with the button
 * enabled, frame 2 is highlighted with a bounce, and frame 3 is completed with a badge and the try
 * clip hidden. The badge clip is created on first use and reused after that.
 * StartCompleteAnimation applies the completed state, resets the badge to transparent at 1.5
 * scale, then fades it in and scales it to 1, and fires the stored callback once when the scale
 * ends.
 */
using System;
using UnityEngine;

using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class LiliaNavMainPanelViewMission : AppDisplayObjectContainer {

        public LiliaStatusBit StatusBit { get; private set; }

        /// <summary>
        /// Held from StartCompleteAnimation until EndAnimation runs it once and clears it.
        /// </summary>
        private Action mEndAnimationCallback;
        private Action mTryCallback;

        private UIShiftDownButton mTryButton;

        private MovieClip mTarget_mc;
        private MovieClip mBadge_mc;
        private MovieClip mTry_bn;

        public LiliaNavMainPanelViewMission(MovieClip asset, LiliaStatusBit bit, Action tryCallback)
            : base(asset)
        {
            StatusBit = bit;
            mTryCallback = tryCallback;

            mTarget_mc = mAsset_mc as MovieClip;
            mTarget_mc.stop();
            mTry_bn = AsMovieClip(mTarget_mc, "try_btn");

            // The button wraps the whole mission clip, not just try_btn, and starts disabled until
            // Uncomplete or Highlight enables it.
            mTryButton = UIShiftDownButton.Create(mAsset_mc, (sender) => {
                if (mTryCallback != null)
                    mTryCallback();
            });
            mTryButton.DisabledColor = Color.white;
            mTryButton.Enabled = false;
        }

        public override void Destroy()
        {
            mEndAnimationCallback = null;
            mTryCallback = null;

            if (mTryButton != null) {
                mTryButton.Destroy();
                mTryButton = null;
            }

            base.Destroy();
        }

        public void StartCompleteAnimation(Action completeCallback)
        {
            mEndAnimationCallback = completeCallback;

            Complete();

            StartBadgeAnimation();
        }

        public void Complete() 
        {
            mTarget_mc.gotoAndStop(3);
            AddBadge();
            mTryButton.Enabled = false;
            mTry_bn.visible = false;
        }

        public void Uncomplete()
        {
            mTarget_mc.gotoAndStop(1);
            HideBadge();
            // Restores full opacity on the whole mission view.
            alpha = 1f;
            mTryButton.Enabled = true;
        }

        public void Highlight()
        {
            AudioManager.PlayAudioEvent("sfx_sys068_s");
            mTarget_mc.gotoAndStop(2);
            // Pops to 1.13 over 0.1 s, then bounces back to 1 over 0.4 s.
            ScaleTo(mTarget_mc, 1.13f, 0.1f, 0f, false, "easeOutExpo")
                .OnComplete(() => {
                    ScaleTo(mTarget_mc, 1f, 0.4f, 0f, false, "easeOutBounce");
                });
            mTryButton.Enabled = true;
        }

        //
        // Private methods
        //
        private void EndAnimation()
        {
            if (mEndAnimationCallback != null)
            {
                mEndAnimationCallback();
                mEndAnimationCallback = null;
            }
        }

        private void StartBadgeAnimation()
        {
            // AddBadge creates the badge or stops its running tweens, and HideBadge then sets the
            // starting pose of alpha 0 and scale 1.5.
            AddBadge();
            HideBadge();

            // Both tweens share the 0.15 s delay, so the 0.1 s fade ends well before the 0.4 s
            // scale, and the end of the scale ends the animation.
            float delay = 0.15f;
            FadeIn(mBadge_mc, 0.1f, delay).OnStart(() => {
            });
            ScaleTo(mBadge_mc, 1f, 0.4f, delay, false, "easeOutBounce")
                .OnComplete(() => EndAnimation());
        }

        private void AddBadge()
        {
            // An existing badge is reused with only its tweens cleared, so repeated Complete calls
            // never stack badges.
            if (mBadge_mc != null) {
                RemoveTweens(mBadge_mc);
                return;
            }

            mBadge_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "MissionCompletedBadge");
            // The badge is placed in this container's coordinates.
            mBadge_mc.x = -370f;
            mBadge_mc.y = -7f;
            addChild(mBadge_mc);
        }

        private void HideBadge()
        {
            if (mBadge_mc != null)
            {
                RemoveTweens(mBadge_mc);
                mBadge_mc.alpha = 0f;
                Scale(mBadge_mc, 1.5f);
            }
        }
    }
}
