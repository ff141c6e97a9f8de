using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The story told at the first start: its pages one after another, a tap turning to the next,
	/// and the skip button. The complete callback gets true when the story was skipped.
	/// </summary>
	public class IntroView : AppDisplayObjectContainer
	{
		private const int PAGE_COUNT = 5;

		private Action<bool> mCompleteCallback;
		private MovieClip mPages_mc;
		private UIButton mNextButton;
		private UIShiftDownButton mSkipButton;
		private int mPage;

		public IntroView(Action<bool> completeCallback)
		{
			mCompleteCallback = completeCallback;
			AddChildren();
			Layout();
			ShowPage(1);
		}

		public override void Destroy()
		{
			mNextButton.Destroy();
			mSkipButton.Destroy();
			mCompleteCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.FitToStageWidth(mAsset_mc);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.INTRO, "IntroView"));
			mPages_mc = AsMovieClip(mAsset_mc, "pages_mc");
			mNextButton = new UIButton(mPages_mc, sender => ShowPage(mPage + 1));
			mSkipButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "skip_btn"), sender => Complete(true));
		}

		/// <summary>
		/// Shows the page (its frame); after the last page the story is over.
		/// </summary>
		private void ShowPage(int page)
		{
			if (page > PAGE_COUNT)
			{
				Complete(false);
				return;
			}
			mPage = page;
			mPages_mc.gotoAndStop(page);
			FadeIn(mPages_mc, 0.3f, 0f, true);
		}

		private void Complete(bool skipped)
		{
			if (mCompleteCallback != null)
			{
				var callback = mCompleteCallback;
				mCompleteCallback = null;
				callback(skipped);
			}
		}
	}
}
