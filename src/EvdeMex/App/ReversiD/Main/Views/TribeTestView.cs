/*
 * Shows the tribe test's yes/no questions one at a time. The constructor builds the question text,
 * the number display and three buttons, then shows question 1. Yes and no are only forwarded to
 * the answer callback, and the view never moves on by itself, so the owner calls Question with the
 * next number after each answer. Skip is forwarded to its own callback.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// 種族診断: the question of the given number (one-based) with its yes and no buttons, the
	/// question's number, and the skip button.
	/// </summary>
	public class TribeTestView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Question texts in order; question number n is at index n - 1.
		/// </summary>
		private string[] mQuestions;
		private Action<bool> mAnswerCallback;
		private Action mSkipCallback;

		private UnityTTFBitmapTextField mQuestion_txt;
		private BitmapFontDisplay mNo_mc;
		private UIShiftDownButton mYesButton;
		private UIShiftDownButton mNoButton;
		private UIShiftDownButton mSkipButton;

		public TribeTestView(string[] questions, Action<bool> answerCallback, Action skipCallback)
		{
			mQuestions = questions;
			mAnswerCallback = answerCallback;
			mSkipCallback = skipCallback;
			AddChildren();
			Layout();
			Question(1);
		}

		public override void Destroy()
		{
			mYesButton.Destroy();
			mNoButton.Destroy();
			mSkipButton.Destroy();
			mNo_mc.Destroy();
			mAnswerCallback = null;
			mSkipCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Shows the question of number no (the first is 1).
		/// </summary>
		public void Question(int no)
		{
			int index = no - 1;
			// A number out of range, or a null array, blanks the text but the number is still
			// shown: with five questions, Question(6) shows an empty text and 6.
			mQuestion_txt.text = (mQuestions != null && index >= 0 && index < mQuestions.Length) ? mQuestions[index] : string.Empty;
			mNo_mc.Num = no;
			// Each call fades the question text in again, so the change of question is visible.
			FadeIn(mQuestion_txt, 0.2f, 0f, true);
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TribeTestView"));

			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 44, TextFieldAlign.CENTER, true, 1.4f);
			mQuestion_txt = ReversidText.CreateField(format);
			mQuestion_txt.width = 900;
			mQuestion_txt.height = 260;
			// Half the field's width to the left (-450) centres it on question_mc.
			mQuestion_txt.x = -mQuestion_txt.width / 2f;
			AsMovieClip(mAsset_mc, "question_mc").addChild(mQuestion_txt);

			mNo_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.CENTER, 1f);
			mNo_mc.Size = 60;
			AsMovieClip(mAsset_mc, "no_mc").addChild(mNo_mc);

			mYesButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "yes_btn"), sender => Answer(true));
			mNoButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "no_btn"), sender => Answer(false));
			mSkipButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "skip_btn"), sender => {
				if (mSkipCallback != null) {
					mSkipCallback();
				}
			});
		}

		private void Answer(bool isYes)
		{
			// A null callback leaves the answer unreported.
			if (mAnswerCallback != null) {
				mAnswerCallback(isYes);
			}
		}
	}
}
