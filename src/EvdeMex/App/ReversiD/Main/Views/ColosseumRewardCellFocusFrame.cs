/*
 * Drives a reward cell's top and bottom focus frame clips. Each clip's left and right halves are
 * found by name, their authored x values are stored as rest positions, and win counters are added.
 * The frame then starts hidden through FocusOut. FocusIn sets the counters, then either snaps the
 * halves to rest or slides them in from 614.4 px outside with a 10 px bounce, with each bottom
 * half following its top half. When every reward is complete, the bottom clip is hidden, and the
 * top clip moves to y 210, is brought to the front and shows its second label frame.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Controllers;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ColosseumRewardCellFocusFrame : AbstractCell
	{
		private MovieClip mTop_mc;
		private MovieClip mBottom_mc;

		private float mLeftFocusX;
		private float mRightFocusX;

		private MovieClip mTopLeft_mc;
		private MovieClip mBottomLeft_mc;

		private MovieClip mTopRight_mc;
		private MovieClip mBottomRight_mc;
		private MovieClip mTopRightLabels_mc;

		private BitmapFontDisplay mTotalWon_mc;
		private BitmapFontDisplay mRestWon_mc;

		public ColosseumRewardCellFocusFrame(MovieClip top,MovieClip bottom)
		{
			mTop_mc = top;
			mBottom_mc = bottom;
			// The bottom clip takes no mouse input.
			mBottom_mc.mouseEnabled = false;
			this.AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void FocusIn(float time,int totalWon , int restWon , bool allCompleted)
		{
			this.UpdateWon(totalWon, restWon);
			if( time <= 0 )
			{
				mBottomLeft_mc.x = mTopLeft_mc.x = mLeftFocusX;
				mBottomRight_mc.x = mTopRight_mc.x = mRightFocusX;
			} else {
				// Left halves start 614.4 px left of rest and right halves 614.4 px right. After
				// arriving, each pair bounces outward and back.
				this.FrameIn(mTopLeft_mc, mBottomLeft_mc, mLeftFocusX - 614.4f, mLeftFocusX, time)
					.OnComplete(() =>
					{
						Bounce(mTopLeft_mc, mBottomLeft_mc, -10);
					});
				this.FrameIn(mTopRight_mc, mBottomRight_mc, mRightFocusX + 614.4f, mRightFocusX, time)
					.OnComplete(() =>
					{
						Bounce(mTopRight_mc, mBottomRight_mc, 10);
					});
			}
			mTop_mc.visible = true;
			mBottom_mc.visible = !allCompleted;
			if( allCompleted )
			{
				mTop_mc.y = 210;
				var parent = mTop_mc.parent;
				// Removing the top clip and adding it again makes it the parent's last child, so
				// it draws over its siblings.
				parent.removeChild(mTop_mc);
				parent.addChild(mTop_mc);
				mTopRightLabels_mc.gotoAndStop(2);
				mRestWon_mc.visible = false;
			}
		}

		public void FocusOut(float time)
		{
			mTop_mc.visible = false;
			mBottom_mc.visible = false;
		}

		/// <summary>
		/// Fixed heights, summed by the cell's FocusTotalHeight.
		/// </summary>
		public float TopHeight {get { return 110;}}
		public float BottomHeight {get { return 30;}}


		private void AddChildren()
		{
			mTopLeft_mc = AppDisplayObjectContainer.AsMovieClip(mTop_mc, "left_mc");
			mBottomLeft_mc = AppDisplayObjectContainer.AsMovieClip(mBottom_mc, "left_mc");
			mTopRight_mc = AppDisplayObjectContainer.AsMovieClip(mTop_mc, "right_mc");
			mTopRightLabels_mc = AppDisplayObjectContainer.AsMovieClip(mTopRight_mc, "labels_mc");
			mTopRightLabels_mc.gotoAndStop(1);
			mBottomRight_mc = AppDisplayObjectContainer.AsMovieClip(mBottom_mc, "right_mc");

			// Read before any tween runs, so these are the authored rest positions.
			mLeftFocusX = mTopLeft_mc.x;
			mRightFocusX = mTopRight_mc.x;

			AddTotalWon();
			AddRestWon();
			this.FocusOut(0);
		}

		private void AddTotalWon()
		{
			mTotalWon_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.RIGHT);
			mTotalWon_mc.Size = 52;
			mTopLeft_mc.addChild(mTotalWon_mc);
			mTotalWon_mc.x = -290;
			mTotalWon_mc.y = 34;
		}
		private void AddRestWon()
		{
			mRestWon_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.RIGHT);
			mRestWon_mc.Size  = 52;
			mTopRight_mc.addChild(mRestWon_mc);
			mRestWon_mc.x = 511;
			mRestWon_mc.y = 35;
		}

		private void UpdateWon(int totalWon , int restWon)
		{
			mTotalWon_mc.Num = totalWon;
			mRestWon_mc.Num = restWon;
		}

		/// <summary>
		/// Only the top clip is tweened. The bottom clip copies its x on every update and on
		/// completion, so the pair moves as one. With time 0, both start at to.
		/// </summary>
		private TweenerObj FrameIn(MovieClip top_mc , MovieClip bottom_mc, float from , float to , float time)
		{
			if (time > 0)
			{
				top_mc.x = bottom_mc.x = from;
			}
			else
			{
				top_mc.x = bottom_mc.x = to;
			}

			return MoveTo(top_mc, to, top_mc.y , time , 0f , true , "easeInExpo")
				.OnComplete(() =>
				{
					if (time > 0)
					{
						bottom_mc.x = top_mc.x ;
					}
				})
				.OnUpdate(() =>
				{
					if (time > 0)
					{
						bottom_mc.x = top_mc.x ;
					}
				});
		}

		private TweenerObj Bounce(MovieClip top_mc, MovieClip bottom_mc , float distance)
		{
			var beforeX = top_mc.x;
			
			// With the top at 300 and distance -10, both clips jump to 290. The top then springs
			// back to 300 over 0.2 s, and the bottom follows.
			top_mc.x = (bottom_mc.x += distance);

			return MoveTo(top_mc, beforeX, top_mc.y, 0.2f, 0, false, "easeOutBounce")
				.OnComplete(() =>
				{
					bottom_mc.x = top_mc.x;
				})
				.OnUpdate(() =>
				{
					bottom_mc.x = top_mc.x;
				});
		}
	}
}
