/*
 * Wraps a given asset that holds a label, and adds a bitmap-font number beside it showing a
 * rest-time string. The view stays hidden until the first Update supplies a string.
 */
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class RestTimeView : AppDisplayObjectContainer
	{
		private pumpkin.display.MovieClip mLabel_mc;
		private BitmapFontDisplay mText_mc;

		// Life cycle

		public RestTimeView (pumpkin.display.MovieClip asset):base(asset)
		{
			AddChildren ();
			// Hidden until Update provides text, so an empty time never shows.
			this.visible = false;
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		// Public API

		/// <summary>
		/// 残り時間を更新する。
		/// </summary>
		/// <param name="restTime">Rest time.</param>
		public void Update (string restTime)
		{
			// The string is shown exactly as passed in, and this call makes the view visible.
			mText_mc.String = restTime;
			this.visible = true;
		}

		// Layout

		protected override void Layout ()
		{
			base.Layout ();
		}

		private void AddChildren ()
		{
			mLabel_mc = AsMovieClip (mAsset_mc, "label_mc");
			mText_mc = BitmapFontDisplay.Create (LinkageSWF.COMMON_SKILL_ICON, NumberStyle.WHITE84B, Align.LEFT, 1f);
			mAsset_mc.addChild (mText_mc);
			// The text starts 5 units right of the label and is drawn at 40 percent scale.
			mText_mc.x = mLabel_mc.width + 5;
			mText_mc.y = -1;
			Scale (mText_mc, 0.4f);
		}
	}
}
