/*
 * Runs a paged view whose content layer slides horizontally or vertically in response to swipes
 * and to left and right arrow buttons, with a page indicator control tracking the horizontal page.
 * AddChildren builds a container holding the moving page view, the indicator and the arrows.
 * Subclasses supply the page counts and the content. The swipe handler is registered with the main
 * scene's shared recognizer on Appear and unregistered on Disappear and Destroy. A page change
 * places the page view one stage width or height off to one side, tweens it back to the origin,
 * then updates the current page number, the indicator and the arrows.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class PageViewController : AppViewController
	{
		/// <summary>
		/// Outer layer inserted at index 0 of the view, so it draws beneath the view's other
		/// children; it holds the page view, the page control and the arrows.
		/// </summary>
		DisplayObjectContainer mPageContainer_mc = null;
		/// <summary>
		/// Moving layer for page content; its offset from (0,0) is the swipe displacement, which is
		/// tweened back to zero.
		/// </summary>
		AppDisplayObjectContainer mPageView_mc = null;
		UIShiftDownButton mLeftArrowButton = null, mRightArrowButton = null;
		PageControl mPageControl_mc = null;
		MovieClip mLeftArrow_mc = null, mRightArrow_mc = null;

		/// <summary>
		/// Page numbers are 1-based: the page control index is CurrentHorizontalPage - 1, and page
		/// 1 hides the left arrow.
		/// </summary>
		public int CurrentHorizontalPage { get; set; }
		public int CurrentVerticalPage { get; set; }
		/// <summary>
		/// Reads the page view directly, so AddChildren must have run before this is used.
		/// </summary>
		public Vector2 CurrentPageViewPosition { get { return new Vector2 (mPageView_mc.x, mPageView_mc.y); } }

		/// <summary>
		/// Subclasses can clear this to ignore every swipe event while the handler stays
		/// registered.
		/// </summary>
		protected bool mSwipeEnabled = true;

		public PageViewController (DisplayObjectContainer container, int currentHorizontalPage, int currentVerticalPage) : base (container)
		{
			CurrentHorizontalPage = currentHorizontalPage;
			CurrentVerticalPage = currentVerticalPage;
		}

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			// Swipes are handled only while on screen; Disappear and Destroy unregister the same
			// handler.
			RegisterSwipeRecognizer ();
		}
		
		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
			UnregisterSwipeRecognizer ();
			RemoveChildren ();
		}

		public override void Destroy ()
		{
			UnregisterSwipeRecognizer ();
			RemoveChildren ();
			base.Destroy ();
		}

		/// <summary>
		/// Sets the page control so its bottom sits offsetY above toY, with the offset multiplied
		/// by the control's scale; e.g. toY 900, height 20, offset 30 at scale 0.5 gives y = 900 -
		/// 20 - 15 = 865.
		/// </summary>
		public void SetPageControlY (float toY, float offsetY = 30f)
		{
			if (null != mPageControl_mc) {
				mPageControl_mc.y = toY - mPageControl_mc.height - offsetY * mPageControl_mc.scaleX;
			}
		}

		/// <summary>
		/// Returns 0 when no page control exists, so callers can lay out before the children are
		/// built.
		/// </summary>
		public float GetPageControlHeight ()
		{
			if (null == mPageControl_mc) {
				return 0f;
			}

			return mPageControl_mc.height;
		}
		
		/// <summary>
		/// Rebuilds the page control so a changed page count is picked up, keeping its previous y;
		/// the page container must already exist.
		/// </summary>
		public void ReloadPageControl ()
		{
			AddPageControl ();
		}

		protected virtual void AddChildren ()
		{
			// The current offset is captured before RemoveChildren discards the page view, so a
			// rebuild continues from the old position and then tweens to zero.
			float x = (mPageView_mc == null) ? 0 : mPageView_mc.x;
			float y = (mPageView_mc == null) ? 0 : mPageView_mc.y;

			RemoveChildren ();

			mPageContainer_mc = new DisplayObjectContainer ();
			mView_mc.addChildAt (mPageContainer_mc, 0);
			
			mPageView_mc = new AppDisplayObjectContainer ();
			mPageContainer_mc.addChild (mPageView_mc);

			mPageView_mc.x = x;
			mPageView_mc.y = y;
			
			// The page control and arrows are added after the container is rebuilt, because both
			// are placed inside it.
			AnimatePageViewToZero ();
			AddPageControl ();
			AddArrows ();
		}
		/// <summary>
		/// Removes the indicator and arrows first, then detaches the page view and the container;
		/// the null check lets it run again when nothing is built, as when Disappear is followed by
		/// Destroy.
		/// </summary>
		protected virtual void RemoveChildren ()
		{
			RemovePageControl ();
			RemoveArrows ();
			
			if (null != mPageContainer_mc) {
				mPageContainer_mc.removeChild (mPageView_mc);
				mView_mc.removeChild (mPageContainer_mc);
				mPageView_mc = null;
				mPageContainer_mc = null;
			}
		}

		/// <summary>
		/// Horizontal swiping is off while the main scene's front stage is locked, or when there is
		/// one page or none; the base page count is 0, so a subclass must override
		/// GetTotalHorizontalPages to enable it.
		/// </summary>
		protected virtual bool GetHorizontalSwipeEnabled ()
		{
			if (MainSceneHelper.LockedFrontStage) {
				return false;
			}

			if (GetTotalHorizontalPages () <= 1) {
				return false;
			}

			return true;
		}

		protected virtual bool GetVerticalSwipeEnabled ()
		{
			if (MainSceneHelper.LockedFrontStage) {
				return false;
			}

			if (GetTotalVerticalPages () <= 1) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Base page count is 0; overrides also set the size of the page control and drive arrow
		/// visibility.
		/// </summary>
		protected virtual int GetTotalHorizontalPages ()
		{
			return 0;
		}
		protected virtual int GetTotalVerticalPages ()
		{
			return 0;
		}

		protected virtual void UpdateSwipeTransition ()
		{
			// Alpha drops by 0.02 per unit of vertical offset: y = 25 gives 1 - 0.5 = 0.5, and |y|
			// >= 50 hides the control fully. Runs on every tween update and during vertical drags.
			float alpha = 1f - Mathf.Clamp(Mathf.Abs (mPageView_mc.y) * 0.02f, 0f, 1f);
			if (null != mPageControl_mc) {
				mPageControl_mc.alpha = alpha;
			}
		}

		protected virtual void UpdateHorizontalPage ()
		{
			// Requires the page control to exist; it is hidden when there is at most one page.
			mPageControl_mc.SelectedIndex = CurrentHorizontalPage - 1;
			mPageControl_mc.visible = GetTotalHorizontalPages () > 1;
			UpdateHorizontalArrows ();
		}
		/// <summary>
		/// Empty hook for subclasses that show vertical pages.
		/// </summary>
		protected virtual void UpdateVerticalPage ()
		{
		}

		/// <summary>
		/// Hides the whole container, including the page control and arrows, without removing
		/// anything.
		/// </summary>
		protected void HidePageView ()
		{
			if (null != mPageContainer_mc) {
				mPageContainer_mc.visible = false;
			}
		}

		protected void AddPageContent (DisplayObject content_mc)
		{
			// Requires AddChildren to have run, since the page view is used without a check.
			mPageView_mc.addChild (content_mc);
		}
		protected void RemovePageContent (DisplayObject content_mc)
		{
			if (null == mPageView_mc || null == content_mc) {
				return;
			}
			mPageView_mc.removeChild (content_mc);
		}

		/// <summary>
		/// Places the page view one stage width away on the side the new page comes from, then
		/// tweens it back: a lower page starts at -STAGE_W, a higher one at +STAGE_W. An unchanged
		/// page plays no sound and only settles the view. Bounds are not checked here; swipe
		/// callers check them first, and the arrows are hidden at the ends.
		/// </summary>
		void OnHorizontalPageChanged (int newPage)
		{
			if (CurrentHorizontalPage != newPage) {
				PlaySwapeSE ();
			}

			if (CurrentHorizontalPage > newPage) {
				mPageView_mc.x = -LayoutUtils.STAGE_W;
			} else if (CurrentHorizontalPage < newPage) {
				mPageView_mc.x = LayoutUtils.STAGE_W;
			}
			
			AnimatePageViewToZero ();
			CurrentHorizontalPage = newPage;
			UpdateHorizontalPage ();
		}

		void OnVerticalPageChanged (int newPage)
		{
			if (CurrentVerticalPage != newPage) {
				PlaySwapeSE ();
			}

			if (CurrentVerticalPage > newPage) {
				mPageView_mc.y = -LayoutUtils.STAGE_H;
			} else if (CurrentVerticalPage < newPage) {
				mPageView_mc.y = LayoutUtils.STAGE_H;
			}
			
			AnimatePageViewToZero ();
			CurrentVerticalPage = newPage;
			UpdateVerticalPage ();
		}

		/// <summary>
		/// Tweens the page view back to the origin with an ease-out curve and refreshes the
		/// indicator fade on each update; does nothing before the page view exists.
		/// </summary>
		void AnimatePageViewToZero (float duration = 0.3f)
		{
			if (null == mPageView_mc) {
				return;
			}
	
			mPageView_mc.MoveTo (mPageView_mc, 0, 0, duration, 0, true, "easeOutExpo").OnUpdate (() => {
                	UpdateSwipeTransition ();
        	});
		}

		/// <summary>
		/// Recreates the page control for the current horizontal page count, keeping the old
		/// control's y so placement from SetPageControlY survives a reload; the control is centered
		/// using its width after scaling.
		/// </summary>
		void AddPageControl ()
		{
			float y = 0;
			if (null != mPageControl_mc) {
				y = mPageControl_mc.y;
			}
			RemovePageControl ();

			mPageControl_mc = new PageControl (GetTotalHorizontalPages ());
			float minScale = LayoutUtils.MIN_SCALE; mPageControl_mc.scaleX = mPageControl_mc.scaleY = minScale;
			mPageContainer_mc.addChildAt (mPageControl_mc, 0);
			mPageControl_mc.x = (LayoutUtils.STAGE_W - mPageControl_mc.width) * 0.5f;
			mPageControl_mc.y = y;
			mPageControl_mc.SelectedIndex = CurrentHorizontalPage - 1;
		}

		void AddArrows ()
		{
			// Both arrows use the minimum layout scale, sit at 46% of the stage height, and call
			// the previous and next page methods when pressed.
			float minScale = LayoutUtils.MIN_SCALE;

			mLeftArrow_mc = LinkageSWF.CreateMovieClip (LinkageSWF.MAIN_ASSETS, "ArrowLeft");
			mRightArrow_mc = LinkageSWF.CreateMovieClip (LinkageSWF.MAIN_ASSETS, "ArrowRight");
			mLeftArrow_mc.scaleX = mLeftArrow_mc.scaleY = minScale;
			mRightArrow_mc.scaleX = mRightArrow_mc.scaleY = minScale;
			mPageContainer_mc.addChild (mLeftArrow_mc);
			mPageContainer_mc.addChild (mRightArrow_mc);
			
			mLeftArrow_mc.x = 0 * minScale;
			mRightArrow_mc.x = Screen.width;

			mLeftArrow_mc.y = mRightArrow_mc.y = LayoutUtils.STAGE_H * 0.46f;

			mLeftArrowButton = new UIShiftDownButton (mLeftArrow_mc, (sender) => { PrevHorizontalPage (); });
			mRightArrowButton = new UIShiftDownButton (mRightArrow_mc, (sender) => { NextHorizontalPage (); });
			
			UpdateHorizontalArrows ();
		}

		void RemovePageControl ()
		{
			if (null != mPageControl_mc) {
				if (null != mPageContainer_mc) {
					mPageContainer_mc.removeChild (mPageControl_mc);
				}
				mPageControl_mc.Destroy ();
				mPageControl_mc = null;
			}
		}

		void RemoveArrows ()
		{
			if (null != mLeftArrowButton) {
				mLeftArrowButton.Destroy ();
				mRightArrowButton.Destroy ();
				mLeftArrowButton = null;
				mRightArrow_mc = null;
			}
		}

		void NextHorizontalPage ()
		{
			OnHorizontalPageChanged (CurrentHorizontalPage + 1);
		}
		void PrevHorizontalPage ()
		{
			OnHorizontalPageChanged (CurrentHorizontalPage - 1);
		}
		
		void NextVerticalPage ()
		{
			OnVerticalPageChanged (CurrentVerticalPage + 1);
		}
		void PrevVerticalPage ()
		{
			OnVerticalPageChanged (CurrentVerticalPage - 1);
		}

		void UpdateHorizontalArrows ()
		{
			// Both arrows hide when there is at most one page; otherwise page 1 hides the left
			// arrow and the last page hides the right one. With 3 pages: page 1 shows only the
			// right arrow, page 2 shows both, and page 3 shows only the left.
			int totalPage = GetTotalHorizontalPages ();

			if (totalPage <= 1) {
				mRightArrow_mc.visible = mLeftArrow_mc.visible = false;
				return;
			}
			
			if (null != mLeftArrow_mc) {
				mRightArrow_mc.visible = mLeftArrow_mc.visible = true;
			}

			if (CurrentHorizontalPage == 1) {
				if (null != mLeftArrow_mc) {
					mLeftArrow_mc.visible = false;
				}
			} else if (CurrentHorizontalPage >= totalPage) {
				if (null != mRightArrow_mc) {
					mRightArrow_mc.visible = false;
				}
			}
		}

		/// <summary>
		/// The shared recognizer decides the axis. A completed swipe toward an existing page
		/// changes the page, and that tween takes over. A finger move stops any tween and drags the
		/// page view to the gesture's direction value. Any other case, such as swiping past the
		/// first or last page, snaps back to zero over 0.2.
		/// </summary>
		void OnSwipeEvent (object sender, SwipeGestureEventArgs args)
		{
			if (!mSwipeEnabled || null == mPageView_mc) {
				return;
			}

			GestureType type = args.Type;
			Vector2 location = args.Direction;
			bool tweenable = true;

			if (MainScene.Instance.SwipeRecognizer.IsVerticalSwipe) {
				if (!GetVerticalSwipeEnabled()) {
					return;
				}
				
				switch (type) {
				// Swiping down goes to the previous vertical page, and swiping up goes to the next
				// one.
				case GestureType.SWIPE_TO_DOWN:
					if (CurrentVerticalPage > 1) {
						PrevVerticalPage ();
						tweenable = false;
					}
					break;
				case GestureType.SWIPE_TO_UP:
					if (CurrentVerticalPage < GetTotalVerticalPages ()) {
						NextVerticalPage ();
						tweenable = false;
					}
					break;
				case GestureType.MOVING_FINGER:
					mPageView_mc.RemoveTweens ();
					mPageView_mc.y = location.y;
					UpdateSwipeTransition ();
					tweenable = false;
					break;
				}
			} else {
				if (!GetHorizontalSwipeEnabled()) {
					return;
				}
				
				switch (type) {
				case GestureType.SWIPE_TO_RIGHT:
					if (CurrentHorizontalPage > 1) {
						PrevHorizontalPage ();
						tweenable = false;
					}
					break;
				case GestureType.SWIPE_TO_LEFT:
					if (CurrentHorizontalPage < GetTotalHorizontalPages ()) {
						NextHorizontalPage ();
						tweenable = false;
					}
					break;
				case GestureType.MOVING_FINGER:
					mPageView_mc.RemoveTweens ();
					// No fade update here, since the fade depends only on y.
					mPageView_mc.x = location.x;
					tweenable = false;
					break;
				}
			}

			if (tweenable) {
				AnimatePageViewToZero (0.2f);
			}
		}

		void PlaySwapeSE ()
		{
			AudioManager.PlayAudioEvent ("sfx_sys006");
		}

		void RegisterSwipeRecognizer ()
		{
			// Register and Unregister receive delegates built from the same method on the same
			// instance, so they compare equal and removal matches.
			MainScene.Instance.SwipeRecognizer.Register (OnSwipeEvent);
		}

		void UnregisterSwipeRecognizer ()
		{
			MainScene.Instance.SwipeRecognizer.Unregister (OnSwipeEvent);
		}
	}
}
