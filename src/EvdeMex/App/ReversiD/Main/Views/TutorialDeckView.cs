using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The deck tutorial over the deck screen: the screen darkened but for a lit frame, with the
	/// hand pointing in it and the step's message. The steps show each rect of the list in turn;
	/// a tap goes to the next, and after the last the complete callback runs.
	/// </summary>
	public class TutorialDeckView : AppDisplayObjectContainer
	{
		private List<Rect> mRects;
		private Action mCompleteCallback;
		private int mStep = -1;

		private BackgroundView mBg_mc;
		private MovieClip mFrame_mc;
		private MovieClip mMessage_mc;
		private HandCursor mHand_mc;
		private UIButton mTapButton;

		public TutorialDeckView(Rect leaderRect, Rect deckRect, Action completeCallback)
			: this(new List<Rect> { leaderRect, deckRect }, "TutorialDeckView", completeCallback)
		{
		}

		protected TutorialDeckView(List<Rect> rects, string linkageName, Action completeCallback)
		{
			mRects = rects;
			mCompleteCallback = completeCallback;

			mBg_mc = new BackgroundView(BackgroundStyle.BLACK, 0.6f, true);
			addChild(mBg_mc);
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, linkageName));
			mFrame_mc = AsMovieClip(mAsset_mc, "frame_mc");
			mMessage_mc = AsMovieClip(mAsset_mc, "message_mc");
			mHand_mc = new HandCursor();
			addChild(mHand_mc);
			mTapButton = new UIButton(mBg_mc, sender => NextStep());
			NextStep();
		}

		public override void Destroy()
		{
			mTapButton.Destroy();
			mHand_mc.Destroy();
			mBg_mc.Destroy();
			mCompleteCallback = null;
			base.Destroy();
		}

		private void NextStep()
		{
			mStep++;
			if (mStep >= mRects.Count)
			{
				if (mCompleteCallback != null)
				{
					var callback = mCompleteCallback;
					mCompleteCallback = null;
					callback();
				}
				return;
			}
			var rect = mRects[mStep];
			mFrame_mc.x = rect.x;
			mFrame_mc.y = rect.y;
			mFrame_mc.width = rect.width;
			mFrame_mc.height = rect.height;
			mMessage_mc.gotoAndStop(mStep + 1);
			mHand_mc.x = rect.x + rect.width * 0.5f;
			mHand_mc.y = rect.y + rect.height * 0.5f;
			FadeIn(mAsset_mc, 0.2f, 0f, true);
		}
	}
}
