/*
 * Shows a cup progress plate made of two panels, both built from the cup info's battle area. The
 * left panel shows ranking, points and win counts, and the right panel shows the ranking-threshold
 * bars. The constructor order matters: AddChildren must create mLeft_mc before InitTop100Button
 * wraps that panel's top100_btn clip in a button. The plate stays transparent from AddLeft until
 * StartAnimation sets its alpha to 1. The button handler calls mTop100Callback directly, so
 * SetTop100Callback has to be called before the button can be pressed. Destroy removes the button,
 * then each panel, then the base.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System;
	using DG.Tweening;
	using pumpkin.display;
	using pumpkin.tweener;
	using UnityEngine;
	using Zenject;
	using EvdeMex.App.ReversiD;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Main.Utils;
	using EvdeMex.App.ReversiD.Views;

	public class CupProgressPlate : AppDisplayObjectContainer
	{
		private BattleScheduleTerm mTerm;
		private CupInfoModel mCupInfo;
		private CupTitleId mCupTitleId;
		private Action mTop100Callback;
		private UIButton mTop100Button;
		private CupProgressPlateLeft mLeft_mc;
		private CupProgressPlateRight mRight_mc;

		//--------------------------------------------------
		//
		// public functions
		//
		//--------------------------------------------------

		public CupProgressPlate(MovieClip asset, BattleScheduleTerm term, CupInfoModel info, CupTitleId cupTitleId)
			: base(asset)
		{
			this.mTerm = term;
			this.mCupInfo = info;
			this.mCupTitleId = cupTitleId;

			this.AddChildren();

			this.InitTop100Button();

			this.Layout();
		}

		public override void Destroy()
		{
			this.DestroyButtons();
			this.RemoveLeft();
			this.RemoveRight();

			base.Destroy();
		}

		public void SetTop100Callback(Action callback)
		{
			mTop100Callback = callback;
		}

		public void StartAnimation(bool animated)
		{
			// The plate becomes visible here even when no animation is wanted; the early return
			// only skips the slide-in.
			this.alpha = 1f;

			if (animated == false)
			{
				return;
			}

			AudioManager.PlayAudioEvent("sfx_sys065_s");

			var time = 0.4f;
			var timing = "easeInExpo";

			// Remembers the resting x positions so the tweens can return both panels to exactly
			// where the layout put them.
			var leftX = mLeft_mc.x;
			var rightX = mRight_mc.x;

			// Pushes each panel out by its own width, the left one leftward and the right one
			// rightward, so both slide in from the sides.
			mLeft_mc.x -= mLeft_mc.width;
			mRight_mc.x += mRight_mc.width;

			// Both tweens share the same 0.4 s duration, so the completion of the right tween
			// alone is used to start the second stage for both panels.
			MoveTo(mLeft_mc, leftX, mLeft_mc.y, time, 0, false, timing);
			MoveTo(mRight_mc, rightX, mRight_mc.y, time, 0, false, timing).OnComplete(() =>
			{
				// The panels jump 10 units past their rest points and then bounce back over 0.2 s.
				// Example: with leftX 0 and a width of 300, the left panel starts at -300, slides
				// to 0, jumps to -10 and bounces back to 0.
				mLeft_mc.x = leftX - 10;
				mRight_mc.x = rightX + 10;

				timing = "easeOutBounce";
				time = 0.2f;

				MoveTo(mLeft_mc, leftX, mLeft_mc.y, time, 0, false, timing);
				MoveTo(mRight_mc, rightX, mRight_mc.y, time, 0, false, timing);
			});
		}
		//--------------------------------------------------
		//
		// Override functions
		//
		//--------------------------------------------------

		protected override void Layout()
		{
			base.Layout();
		}

		//--------------------------------------------------
		//
		// private functions
		//
		//--------------------------------------------------

		private void AddChildren()
		{
			this.AddLeft();
			this.AddRight();
		}

		private void AddLeft()
		{
			var asset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "left_mc");

			mLeft_mc = new CupProgressPlateLeft(asset, mTerm, mCupTitleId, mCupInfo.BattleArea.Ranking, mCupInfo.BattleArea.Point,
				mCupInfo.BattleArea.WinCount, mCupInfo.BattleArea.ContinuousWinCount);
			mAsset_mc.addChild(mLeft_mc);

			// Hides the whole plate until StartAnimation runs.
			this.alpha = 0f;
		}

		private void RemoveLeft()
		{
			if (mLeft_mc != null)
			{
				// Tweens are stopped before the panel is destroyed and detached, so no running
				// slide keeps moving a destroyed panel.
				mLeft_mc.RemoveTweens();
				mLeft_mc.Destroy();
				mAsset_mc.removeChild(mLeft_mc);
				mLeft_mc = null;
			}
		}

		private void AddRight()
		{
			var asset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "right_mc");

			mRight_mc = new CupProgressPlateRight(asset, mCupTitleId, mCupInfo.BattleArea.RankingThresholds);
			mAsset_mc.addChild(mRight_mc);
		}

		private void RemoveRight()
		{
			if (mRight_mc != null)
			{
				mRight_mc.RemoveTweens();
				mRight_mc.Destroy();
				mAsset_mc.removeChild(mRight_mc);
				mRight_mc = null;
			}
		}

		private void InitTop100Button()
		{
			mTop100Button = new UIButton(mLeft_mc.Top100Button, (UIButton sender) =>
			{
				// A press that arrives after DestroyButtons has cleared mTop100Button is ignored.
				if (mTop100Button != null)
				{
					mTop100Callback();
				}
			});
		}

		private void DestroyButtons()
		{
			if (mTop100Button != null)
			{
				mTop100Button.Destroy();
				mTop100Button = null;
			}
		}
	}
}
