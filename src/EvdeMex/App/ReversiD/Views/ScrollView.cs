using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.utils;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// Vertical scroll area of a fixed clip size. Items are added to a scroll container that moves
    /// up and down; ScrollY is that container's y, so the top position is PaddingTop and a larger
    /// ScrollY is nearer the top. Dragging anywhere on the area scrolls it while ScrollEnabled is
    /// set, and every change of position is reported through OnScroll and ScrollCallback.
    /// </summary>
    public class ScrollView : AppDisplayObjectContainer
    {
        private const float SCROLL_BAR_W = 6f;

        protected DisplayObjectContainer mScroll_mc;
        private MovieClip mDraggableBase_mc;
        private MovieClip mScrollBar_mc;

        private Vector2 mContentSize;
        private bool mMaskEnabled = true;
        private bool mScrollBarHidden;
        private bool mDragging;
        private float mDragStartMouseY;
        private float mDragStartScrollY;
        private TweenerObj mScrollTween;

        public ScrollView(float width, float height, float topMargin = 0, float bottomMargin = 0, float leftMargin = 0)
        {
            float clipW = width;
            float clipH = height;
            MaskRect = new Rect(0, 0, clipW, clipH);
            PaddingTop = topMargin;
            PaddingBottom = bottomMargin;
            PaddingLeft = leftMargin;
            ScrollEnabled = true;
            mContentSize = new Vector2(clipW, 0);

            AddAsset(null);

            // A blank base the size of the clip takes the drags made between items.
            mDraggableBase_mc = new MovieClip();
            mDraggableBase_mc.graphics.drawSolidRectangle(new Color(0, 0, 0, 0), 0, 0, clipW, clipH);
            mAsset_mc.addChild(mDraggableBase_mc);

            mScroll_mc = new DisplayObjectContainer();
            mScroll_mc.x = leftMargin;
            mScroll_mc.y = topMargin;
            mAsset_mc.addChild(mScroll_mc);

            mScrollBar_mc = new MovieClip();
            mScrollBar_mc.x = clipW - SCROLL_BAR_W;
            mScrollBar_mc.mouseEnabled = false;
            mAsset_mc.addChild(mScrollBar_mc);

            UpdateMask();

            addEventListener(MouseEvent.MOUSE_DOWN, OnMouseDown);
        }

        public override void Destroy()
        {
            StopScrollTween();
            StopDrag();
            removeEventListener(MouseEvent.MOUSE_DOWN, OnMouseDown);
            ScrollCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Called with the new ScrollY each time the position changes.
        /// </summary>
        public Action<float> ScrollCallback { get; set; }

        public Rect MaskRect { get; private set; }

        public float PaddingTop { get; private set; }

        public float PaddingBottom { get; private set; }

        public float PaddingLeft { get; private set; }

        public bool ScrollEnabled { get; set; }

        public MovieClip DraggableBaseView
        {
            get { return mDraggableBase_mc; }
        }

        /// <summary>
        /// Size of the content in the container's units; its height bounds the scroll.
        /// </summary>
        public Vector2 ContentSize
        {
            get { return mContentSize; }
            set
            {
                mContentSize = value;
                // The position is clamped again for the new size.
                ScrollY = ScrollY;
            }
        }

        public bool MaskEnabled
        {
            get { return mMaskEnabled; }
            set
            {
                mMaskEnabled = value;
                UpdateMask();
            }
        }

        public bool ScrollBarHidden
        {
            get { return mScrollBarHidden; }
            set
            {
                mScrollBarHidden = value;
                UpdateScrollBar();
            }
        }

        public float ScrollBarX
        {
            get { return mScrollBar_mc.x + SCROLL_BAR_W; }
            set { mScrollBar_mc.x = value - SCROLL_BAR_W; }
        }

        /// <summary>
        /// Top position of the content.
        /// </summary>
        public float MaxScrollY
        {
            get { return PaddingTop; }
        }

        /// <summary>
        /// Bottom position: the end of the content and its bottom padding meet the bottom of the
        /// clip. Content shorter than the clip cannot leave the top.
        /// </summary>
        public float MinScrollY
        {
            get { return Mathf.Min(MaxScrollY, MaskRect.height - mContentSize.y - PaddingBottom); }
        }

        public bool IsMinScrollY
        {
            get { return ScrollY <= MinScrollY; }
        }

        public bool IsMaxScrollY
        {
            get { return ScrollY >= MaxScrollY; }
        }

        /// <summary>
        /// True when the content with its paddings does not fit in the clip.
        /// </summary>
        public bool ScrollRequired
        {
            get { return PaddingTop + mContentSize.y + PaddingBottom > MaskRect.height; }
        }

        /// <summary>
        /// Setting clamps the value between MinScrollY and MaxScrollY, so float.MaxValue goes to
        /// the top and float.MinValue to the bottom.
        /// </summary>
        public float ScrollY
        {
            get { return mScroll_mc.y; }
            set
            {
                mScroll_mc.y = Mathf.Clamp(value, MinScrollY, MaxScrollY);
                OnScroll();
            }
        }

        public void AddItem(DisplayObject item)
        {
            mScroll_mc.addChild(item);
        }

        public void RemoveItem(DisplayObject item)
        {
            mScroll_mc.removeChild(item);
        }

        /// <summary>
        /// Moves the content to scrollY (clamped) over time seconds along the transition. The
        /// returned tween ends when the content arrives.
        /// </summary>
        public TweenerObj ScrollTo(float scrollY, float time = 0.3f, string transition = "easeOutExpo")
        {
            StopScrollTween();
            float toY = Mathf.Clamp(scrollY, MinScrollY, MaxScrollY);

            addEventListener(CEvent.ENTER_FRAME, OnTweenFrame);
            mScrollTween = Tweener.addTween(mScroll_mc, new GenericCollection
            {
                {"y", toY}, {"time", time}, {"transition", transition}
            });
            mScrollTween.OnComplete(() =>
            {
                removeEventListener(CEvent.ENTER_FRAME, OnTweenFrame);
                mScrollTween = null;
                OnScroll();
            });
            return mScrollTween;
        }

        protected virtual void OnScroll()
        {
            UpdateScrollBar();
            if (ScrollCallback != null)
            {
                ScrollCallback(ScrollY);
            }
        }

        private void UpdateMask()
        {
            if (mMaskEnabled)
            {
                mAsset_mc.clipRect = MaskRect;
            }
            else
            {
                mAsset_mc.hasClipRect = false;
            }
        }

        private void UpdateScrollBar()
        {
            if (mScrollBar_mc == null)
            {
                return;
            }
            mScrollBar_mc.graphics.clear();
            mScrollBar_mc.visible = !mScrollBarHidden && ScrollRequired;
            if (!mScrollBar_mc.visible)
            {
                return;
            }

            // The bar's length is the visible share of the content and its position follows the
            // scroll from the top.
            float total = PaddingTop + mContentSize.y + PaddingBottom;
            float barH = Mathf.Max(SCROLL_BAR_W * 2, MaskRect.height * MaskRect.height / total);
            float range = MaxScrollY - MinScrollY;
            float ratio = range > 0 ? (MaxScrollY - ScrollY) / range : 0;
            mScrollBar_mc.graphics.drawSolidRectangle(new Color(0, 0, 0, 0.4f), 0, (MaskRect.height - barH) * ratio, SCROLL_BAR_W, barH);
        }

        private void StopScrollTween()
        {
            if (mScrollTween != null)
            {
                Tweener.removeTweens(mScroll_mc);
                removeEventListener(CEvent.ENTER_FRAME, OnTweenFrame);
                mScrollTween = null;
            }
        }

        private void OnTweenFrame(CEvent e)
        {
            OnScroll();
        }

        private void OnMouseDown(CEvent e)
        {
            if (!ScrollEnabled)
            {
                return;
            }
            StopScrollTween();
            mDragging = true;
            mDragStartMouseY = mouseY;
            mDragStartScrollY = ScrollY;
            addEventListener(CEvent.ENTER_FRAME, OnDragFrame);
            if (stage != null)
            {
                stage.addEventListener(MouseEvent.MOUSE_UP, OnMouseUp);
            }
        }

        private void OnDragFrame(CEvent e)
        {
            if (!mDragging || !ScrollEnabled)
            {
                StopDrag();
                return;
            }
            float toY = mDragStartScrollY + (mouseY - mDragStartMouseY);
            if (toY != ScrollY)
            {
                ScrollY = toY;
            }
        }

        private void OnMouseUp(CEvent e)
        {
            StopDrag();
        }

        private void StopDrag()
        {
            mDragging = false;
            removeEventListener(CEvent.ENTER_FRAME, OnDragFrame);
            if (stage != null)
            {
                stage.removeEventListener(MouseEvent.MOUSE_UP, OnMouseUp);
            }
        }
    }
}
