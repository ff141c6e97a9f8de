using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// Puts one content view in a vertical scroll area filling the given rect. The content is
    /// scaled to the rect's width and centred, with topMargin (in design units) kept above it.
    /// </summary>
    public class ScrollContainerView : AppDisplayObjectContainer
    {
        private float mTopMargin;
        private Rect mRect;
        private ScrollView mScrollView_mc;
        private DisplayObject mContent_mc;

        public ScrollContainerView(float topMargin, Rect rect)
        {
            mTopMargin = topMargin;
            mRect = rect;
            x = rect.x;
            y = rect.y;
        }

        public ScrollView ScrollView
        {
            get { return mScrollView_mc; }
        }

        /// <summary>
        /// Building again replaces the scroll area; the previous content is only detached.
        /// </summary>
        public void Build(DisplayObject content, Vector2 contentSize)
        {
            RemoveScrollView();

            float scale = contentSize.x > 0 ? mRect.width / contentSize.x : 1f;
            mScrollView_mc = new ScrollView(mRect.width, mRect.height, mTopMargin * scale, 0f);
            mScrollView_mc.ScrollBarHidden = true;
            addChild(mScrollView_mc);

            mContent_mc = content;
            mContent_mc.scaleX = mContent_mc.scaleY = scale;
            mScrollView_mc.AddItem(mContent_mc);
            mContent_mc.x = (mRect.width - contentSize.x * scale) * 0.5f;
            mScrollView_mc.ContentSize = new Vector2(mRect.width, contentSize.y * scale);
        }

        public override void Destroy()
        {
            RemoveScrollView();
            base.Destroy();
        }

        private void RemoveScrollView()
        {
            if (mScrollView_mc != null)
            {
                if (mContent_mc != null && mContent_mc.parent != null)
                {
                    mContent_mc.parent.removeChild(mContent_mc);
                }
                mContent_mc = null;
                mScrollView_mc.Destroy();
                removeChild(mScrollView_mc);
                mScrollView_mc = null;
            }
        }
    }
}
