/*
 * Turns a movie clip asset into a tappable header item with an optional icon and a drop-shadow
 * text label. The label comes from a static pool that all instances share. Destroy puts the label
 * back into the pool so a later instance can reuse it. Taps go to the caller's callback with this
 * instance as the argument. Highlight switches the icon frame and the label color together.
 */
using pumpkin.display;
using pumpkin.text;
using System;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardBoxHeaderIconButton : AppDisplayObjectContainer
	{
		/// <summary>
		/// Label pool shared by every instance. Only GetLabel (when the pool is empty) and Destroy
		/// add to it.
		/// </summary>
		private static Queue<DropshadowTextView> mLabelCahcedQueue = new Queue<DropshadowTextView>();

		private UIControls.UIButton mButton;
		private DropshadowTextView mLabel_mc;
		private MovieClip mIcon_mc;

		public CardBoxHeaderIconButton(MovieClip asset, Action<CardBoxHeaderIconButton> callback) : base(asset)
		{
			AddChildren();
			InitButton(callback);
		}

		private static DropshadowTextView GetLabel()
		{
			// An empty pool gets one new label first, so the Dequeue below always has an item to
			// take.
			if (mLabelCahcedQueue.Count == 0)
			{
				var format = new TextFormat();
				format.size = 34f;
				format.color = ReversiD.Common.Views.ReversidText.COLOR_GRAY_LIGHT;
				format.font = ReversiD.Common.Views.ReversidText.FONT_MINCYO;
				var label = new DropshadowTextView(format, 500f, format.size * 3f, 0, 4f);
				label.x = 55f;
				label.y = 4f;
				mLabelCahcedQueue.Enqueue(label);
			}
			var ret = mLabelCahcedQueue.Dequeue();
			// A label returned while highlighted is set back to light gray, the unhighlighted
			// color.
			ret.Label.textFormat.color = ReversiD.Common.Views.ReversidText.COLOR_GRAY_LIGHT;
			return ret;
		}

		public string Text
		{
			set { mLabel_mc.Text = value; }
			get { return mLabel_mc.Text; }
		}

		/// <summary>
		/// Estimates the width from font size times character count plus spacing between
		/// characters, with spacing at least 1.2. For example, size 34, 4 characters and x 55 give
		/// 55 + 136 + 1.2 * 3 = 194.6.
		/// </summary>
		public float ButtonWidth
		{
			get
			{
				var format = mLabel_mc.Label.textFormat;
				int length = this.Text.Length;
				float textWidth = format.size * length;
				float letterSpacing = Mathf.Max(format.letterSpacing, 1.2f);
				float width = mLabel_mc.x + textWidth + (letterSpacing * (length - 1));
				return width;
			}
		}

		public override void Destroy()
		{
			mButton.Destroy();
			// The label goes back into the pool for reuse before the base container is destroyed.
			mLabelCahcedQueue.Enqueue(mLabel_mc);
			base.Destroy();
		}

		public void Highlight(bool isHighlight)
		{
			if (mIcon_mc != null)
			{
				// Frame 2 shows the highlighted icon and frame 1 the normal one.
				mIcon_mc.gotoAndStop(isHighlight ? 2 : 1);
			}
			var format = mLabel_mc.Label.textFormat;
			format.color = isHighlight ? ReversiD.Common.Views.ReversidText.COLOR_YELLOW_BASIC : ReversiD.Common.Views.ReversidText.COLOR_GRAY_LIGHT;
			// The changed format is assigned back to the label so the new color takes effect.
			mLabel_mc.Label.textFormat = format;
		}

		private void AddChildren()
		{
			mIcon_mc = AsMovieClip(mAsset_mc, "icon_mc");
			// The clip is stopped so it does not play through its frames; Highlight picks frames
			// explicitly.
			if (mIcon_mc != null) mIcon_mc.stop();
			AddLabel();
		}

		private void AddLabel()
		{
			mLabel_mc = GetLabel();
			mAsset_mc.addChild(mLabel_mc);
		}

		private void InitButton(Action<CardBoxHeaderIconButton> callback)
		{
			// The callback receives this button, not the sender passed by UIButton.
			mButton = new UIControls.UIButton(this,
				sender => { callback(this); });
		}
	}
}
