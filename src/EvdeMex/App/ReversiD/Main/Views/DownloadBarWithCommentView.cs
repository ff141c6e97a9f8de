/*
 * Shows a bottom-docked download panel with a title, a caption and a progress bar. Optionally, it
 * also shows a centred audio notice for the opening download. The progress works like the plain
 * download bar: Progress sets a target, and a per-frame Update eases the bar's scaleX toward it.
 * When the bar reaches 1, Complete swaps the title text and hides the caption. One second later,
 * it calls onCompleteEnd. ShowAt attaches the panel and starts the frame listener.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class DownloadBarWithCommentView : AppDisplayObjectContainer, IProgressView
	{
		public DownloadBarWithCommentView(bool isOpening, Action<IProgressView> onCompleteEnd = null)
		{
			mIsOpening = isOpening;

			AddChildren();
			Layout();

			// This only sets the easing target; AddChildren has already set the bar's width to 0.
			Progress = 0.001f;
			if (onCompleteEnd != null) this.onCompleteEnd = onCompleteEnd;
		}

		public Action<IProgressView> onCompleteEnd { get; set; }

		/// <summary>
		/// This is static, so it holds the height from whichever instance ran Layout most recently.
		/// </summary>
		public static float ResizedHeight { get; private set; }

		public override void Destroy()
		{
			if (mTarget_mc != null)
			{
				// The audio notice exists only for the opening variant, so it is removed only in
				// that case.
				if (mIsOpening)
				{
					mTarget_mc.removeChild(mAudioNotice);
					mAudioNotice = null;
				}

				mTarget_mc.removeChild(this);
				mTarget_mc = null;
			}

			mProgressBar_mc.removeAllEventListeners(CEvent.ENTER_FRAME);

			base.Destroy();
		}

		public float Progress
		{
			get { return mProgressBar_mc.scaleX; }
			set
			{
				_progress = value;
			}
		}

		public void UpdateDescription(int min_1, int min_2)
		{
			mDesc_txt.text = FormatDescription(min_1, min_2);
		}

		public void ShowAt(DisplayObjectContainer target_mc)
		{
			mTarget_mc = target_mc;
			// The notice is added before the panel, so the panel draws over it.
			if (mAudioNotice != null) { mTarget_mc.addChild(mAudioNotice); }
			mTarget_mc.addChild(this);
			// Layout leaves the panel shifted down by its own height. Moving it toward 0,0 slides
			// it up into view.
			MoveTo(this, 0, 0, 0.3f, 0, true, "easeInOutExpo");
			mProgressBar_mc.addEventListener(CEvent.ENTER_FRAME, Update);
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.FitToStageWidth(mAsset_mc);
			LayoutUtils.BottomLeft(mAsset_mc, 0, 0);
			// This offset keeps the panel below its docked position until ShowAt animates it in.
			y = mAsset_mc.height;
			ResizedHeight = mAsset_mc.height;

			if (mIsOpening)
			{
				Scale(mAudioNotice, LayoutUtils.MAX_SCALE);
				mAudioNotice.x = LayoutUtils.STAGE_W / 2;
				mAudioNotice.y = LayoutUtils.STAGE_H / 2;
			}
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT, "DownLoadBarWithCommentView"));

			mProgressBar_mc = AsMovieClip(mAsset_mc, "bar_mc");
			mProgressBar_mc.width = 0;

			AddTitle();
			AddDescription();

			if (mIsOpening)
			{
				mAudioNotice = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_AUDIO_NOTICE, "AudioNotice");
			}
		}

		const string DESC_CAPTION = "※推薦使用Wi-Fi進行下載";

		private void AddTitle()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0x918A7D), 40, TextFieldAlign.CENTER, false, 1.2f);

			mTitle_txt = ReversidText.CreateField(format);
			// The width used here is the container's width at this point, after AddAsset.
			mTitle_txt.width = width;
			mTitle_txt.y = 40f;

			mAsset_mc.addChild(mTitle_txt);
			mTitle_txt.text = "檔案下載中";
		}

		private void AddDescription()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ColorUtils.HexToColor(0x918A7D), 30, TextFieldAlign.CENTER, false, 1.2f);
			mDesc_txt = ReversidText.CreateField(format);
			mDesc_txt.width = width;
			mDesc_txt.y = 90f;

			mAsset_mc.addChild(mDesc_txt);
			// The arguments have no effect on the text; the fixed caption is shown.
			UpdateDescription(1, 1);
		}

		private void Complete()
		{
			// Removing the listener first stops Update from calling Complete again, since there is
			// no completion flag.
			mProgressBar_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
			mTitle_txt.textFormat.color = ReversidText.COLOR_YELLOW;
			mTitle_txt.text = "檔案下載完成";
			MoveTo(mTitle_txt, 0, 60, 0.2f, 0, false, "easeOutExpo");
			mDesc_txt.visible = false;

			if (onCompleteEnd != null) UnityUtils.StartCoroutine(DelayEnd(onCompleteEnd));
		}

		private IEnumerator DelayEnd(Action<IProgressView> callback)
		{
			yield return new WaitForSeconds(1);
			callback(this);
		}

		private string FormatDescription(int min_1, int min_2)
		{
			return DESC_CAPTION;
		}

		private void Update(CEvent e)
		{
			if (Mathf.Abs(Progress - 1) > 0.001f)
			{
				// Each frame adds 10% of the remaining gap; for example, 0.5 toward 1 becomes
				// 0.55.
				if (Progress < _progress) mProgressBar_mc.scaleX += ((_progress - Progress) * 0.1f);
			}
			else
			{
				Complete();
			}
		}

		protected DisplayObjectContainer mTarget_mc;

		private MovieClip mProgressBar_mc;
		private MovieClip mAudioNotice;
		private UnityTTFBitmapTextField mTitle_txt;
		private UnityTTFBitmapTextField mDesc_txt;

		private float _progress;
		private bool mIsOpening;
	}
}
