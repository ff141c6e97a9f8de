/*
 * Draws a full-stage lock overlay: a semi-transparent background plus a centred activity
 * indicator, each shown or hidden by its own flag. The two-argument constructor stores the flags,
 * AddChildren builds the children and applies the flags through the property setters, then Layout
 * centres and scales the indicator. Create picks StageLockViewWithoutActivityIndicator on Android
 * and iPhone players and this class elsewhere. Show and Hide switch the whole view on and off and
 * start or stop the indicator animation.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    public class StageLockView : AppDisplayObjectContainer
    {
        protected BackgroundView mBase_mc;
        private ActivityIndicator mIndicator_mc;

        protected bool mVisibleIndicator;
        protected bool mVisibleBackground;

        /// <summary>
        /// This constructor builds nothing; a subclass using it must set the flags and call
        /// AddChildren itself.
        /// </summary>
        public StageLockView()
        {
        }

        public StageLockView(bool visibleIndicator, bool visibleBackground)
        {
            mVisibleIndicator = visibleIndicator;
            mVisibleBackground = visibleBackground;

            AddChildren();
            Layout();
        }

        protected override void Layout()
        {
            base.Layout();
            // Layout reads mIndicator_mc, so it may only run once AddChildren has created the
            // indicator.
            mIndicator_mc.x = LayoutUtils.STAGE_W*0.5f;
            mIndicator_mc.y = LayoutUtils.STAGE_H*0.5f;

            Scale(mIndicator_mc, LayoutUtils.MIN_SCALE);
        }

        public override void Destroy()
        {
            mBase_mc.Destroy();
            // The indicator is null-checked because the mobile subclass never creates one;
            // mBase_mc is expected to exist.
            mIndicator_mc?.Destroy();
            base.Destroy();
        }

        public virtual bool VisibleIndicator
        {
            get { return mVisibleIndicator; }
            set
            {
                mVisibleIndicator = value;
                // The animation follows the flag, so a hidden indicator does not keep animating.
                mIndicator_mc.visible = mVisibleIndicator;

                if (mVisibleIndicator)
                {
                    mIndicator_mc.StartAnimation();
                }
                else
                {
                    mIndicator_mc.StopAnimation();
                }
            }
        }

        public bool VisibleBackground
        {
            get { return mVisibleBackground; }
            set
            {
                mVisibleBackground = value;
                // Only alpha changes, so the background stays in the display list.
                mBase_mc.alpha = mVisibleBackground ? 1 : 0;
            }
        }

        public virtual void Show()
        {
            // Show restarts the animation only when the flag is set, while Hide always stops it.
            if (VisibleIndicator)
            {
                mIndicator_mc.StartAnimation();
            }

            visible = true;
            alpha = 1;
        }

        public virtual void Hide()
        {
            mIndicator_mc.StopAnimation();
            visible = false;
            alpha = 0;
        }

        protected virtual void AddChildren()
        {
            mAsset_mc = new AppDisplayObjectContainer();
            addChild(mAsset_mc);

            mBase_mc = new BackgroundView(0.5f, true);
            // Inserting at index 0 keeps the background behind the indicator added next.
            mAsset_mc.addChildAt(mBase_mc, 0);
            // The setters are applied after each child is created because they act on that child.
            VisibleBackground = mVisibleBackground;

            mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.PIECE_WHITE);
            mAsset_mc.addChild(mIndicator_mc);
            VisibleIndicator = mVisibleIndicator;
        }

        public static StageLockView Create(bool visibleIndicator, bool visibleBackground)
        {
            // Android and iPhone players get the subclass that uses the platform's native
            // indicator; every other platform gets this class.
            return UnityEngine.RuntimePlatform.Android == UnityEngine.Application.platform ||
                   UnityEngine.RuntimePlatform.IPhonePlayer == UnityEngine.Application.platform
                ? (StageLockView) new StageLockViewWithoutActivityIndicator(visibleIndicator, visibleBackground)
                : new StageLockView(visibleIndicator, visibleBackground);
        }
    }
}
