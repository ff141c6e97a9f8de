using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// The frame lit around the tower floor in focus: its top and bottom halves (clips of the
    /// cell) are put under this container where the top one was, so that showing or hiding the
    /// container shows or hides both; FocusIn slides them apart from the floor's middle.
    /// </summary>
    public class TowerCellFocusFrame : AppDisplayObjectContainer
    {
        private const float OPEN_DISTANCE = 20f;

        private MovieClip mTop_mc;
        private MovieClip mBottom_mc;
        private float mTopY;
        private float mBottomY;

        public TowerCellFocusFrame(MovieClip top_mc, MovieClip bottom_mc)
        {
            mTop_mc = top_mc;
            mBottom_mc = bottom_mc;
            mTopY = top_mc.y;
            mBottomY = bottom_mc.y;

            var parent_mc = top_mc.parent;
            if (parent_mc != null)
            {
                parent_mc.addChildAt(this, parent_mc.getChildIndex(top_mc));
            }
            addChild(top_mc);
            addChild(bottom_mc);
        }

        public override void Destroy()
        {
            RemoveTweens(mTop_mc);
            RemoveTweens(mBottom_mc);
            RemoveTweens(this);
            base.Destroy();
        }

        /// <summary>
        /// Fades the frame in while its halves close on the floor from OPEN_DISTANCE away; a time
        /// of 0 shows it at once.
        /// </summary>
        public void FocusIn(float time)
        {
            if (time <= 0f)
            {
                mTop_mc.y = mTopY;
                mBottom_mc.y = mBottomY;
                alpha = 1f;
                return;
            }
            mTop_mc.y = mTopY - OPEN_DISTANCE;
            mBottom_mc.y = mBottomY + OPEN_DISTANCE;
            MoveTo(mTop_mc, mTop_mc.x, mTopY, time, 0f, true, "easeOutBack");
            MoveTo(mBottom_mc, mBottom_mc.x, mBottomY, time, 0f, true, "easeOutBack");
            FadeIn(this, time);
        }
    }
}
