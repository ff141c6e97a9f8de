/*
 * Provides a lock overlay for mobile players that builds only the background. Indicator visibility
 * is sent to NativeIndicatorUtils instead of an on-screen indicator, so the base class's indicator
 * field stays null.
 */
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views
{
    internal class StageLockViewWithoutActivityIndicator : StageLockView
    {
        public StageLockViewWithoutActivityIndicator(bool visibleIndicator, bool visibleBackground)
        {
            mVisibleIndicator = visibleIndicator;
            mVisibleBackground = visibleBackground;

            // Layout is not called here because the base Layout positions mIndicator_mc, which
            // this class never creates.
            AddChildren();
        }

        public override bool VisibleIndicator
        {
            get { return mVisibleIndicator; }
            set
            {
                mVisibleIndicator = value;
                // Every assignment calls Appear or Disappear, even when the value does not change.
                if (mVisibleIndicator)
                {
                    NativeIndicatorUtils.Appear();
                }
                else
                {
                    NativeIndicatorUtils.Disappear();
                }
            }
        }

        protected override void AddChildren()
        {
            mAsset_mc = new AppDisplayObjectContainer();
            addChild(mAsset_mc);

            mBase_mc = new BackgroundView(0.5f, true);
            mAsset_mc.addChildAt(mBase_mc, 0);
            VisibleBackground = mVisibleBackground;
            // Applying the flag here shows or hides the native indicator as soon as the view is
            // built.
            VisibleIndicator = mVisibleIndicator;
        }

        public override void Show()
        {
            if (VisibleIndicator)
            {
                NativeIndicatorUtils.Appear();
            }

            visible = true;
            alpha = 1;
        }

        public override void Hide()
        {
            // Disappear is called whatever the flag, matching the base Hide, which always stops
            // its animation.
            NativeIndicatorUtils.Disappear();
            visible = false;
            alpha = 0;
        }
    }
}
