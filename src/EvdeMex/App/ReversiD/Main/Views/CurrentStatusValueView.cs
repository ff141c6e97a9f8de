/*
 * Draws a "current/max" counter with bitmap-font numbers, each with a black shadow copy drawn 4
 * units right and down. The constructor creates the displays, and Update sets the text and lays
 * the parts out from the alignment given. When current exceeds max, the current number is rebuilt
 * in red.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CurrentStatusValueView : AppDisplayObjectContainer
	{
		public CurrentStatusValueView(int textSize, Align align, NumberStyle numberStyle)
		{
			mTextSize = textSize;
			mAlign = align;
			mNumberStyle = numberStyle;

			AddChildren();
		}

		public override void Destroy()
		{
			RemoveNormal();
			RemoveTotal();

			base.Destroy();
		}

		/// <summary>
		/// Call this after construction. It rebuilds the current number first, so the layout below
		/// measures the widths of the new text. For a CENTER alignment, positions are left as
		/// created.
		/// </summary>
		public void Update(int current, int max)
		{
			var isOver = current > max;

			AddCurrent(isOver);

			mCurrent_mc.String = $"{current}";
			mCurrentShadow_mc.String = $"{current}";

			mTotal_mc.String = $"/{max}";
			mTotalShadow_mc.String = $"/{max}";

			if (mAlign == Align.LEFT)
			{
				UpdateAlignLeftPosition();
			}
			else if (mAlign == Align.RIGHT)
			{
				UpdateAlignRightPosition();
			}
		}

		private void AddChildren()
		{
			AddAsset(null);

			AddTotal();
			AddCurrent(false);
		}

		private void AddTotal()
		{
			// Each shadow is added before its number so that it is drawn beneath it.
			mTotalShadow_mc = CreateitmapFontDisplay(NumberStyle.BLACK100, SHADOW_OFFSET_Y);
			mAsset_mc.addChild(mTotalShadow_mc);

			mTotal_mc = CreateitmapFontDisplay(mNumberStyle);
			mAsset_mc.addChild(mTotal_mc);
		}

		/// <summary>
		/// Only the current number is destroyed and recreated, and only when its style changes (for
		/// example 5/10 to 11/10 turns it RED). The replacement is added after the existing shadow,
		/// so it still draws on top. The shadow itself is created once and never restyled.
		/// </summary>
		private void AddCurrent(bool isOver)
		{
			var style = isOver ? NumberStyle.RED : mNumberStyle;
			if (mCurrent_mc != null && mCurrent_mc.Style != style)
			{
				mCurrent_mc.Destroy();
				mAsset_mc.removeChild(mCurrent_mc);
				mCurrent_mc = null;
			}

			if (mCurrentShadow_mc == null)
			{
				mCurrentShadow_mc = CreateitmapFontDisplay(NumberStyle.BLACK100, SHADOW_OFFSET_Y);
				mAsset_mc.addChild(mCurrentShadow_mc);
			}

			if (mCurrent_mc == null)
			{
				mCurrent_mc = CreateitmapFontDisplay(style);
				mAsset_mc.addChild(mCurrent_mc);
			}
		}

		private void RemoveNormal()
		{
			if (mCurrent_mc != null)
			{
				mCurrent_mc.Destroy();
				mAsset_mc.removeChild(mCurrent_mc);
				mCurrent_mc = null;
			}

			if (mCurrentShadow_mc != null)
			{
				mCurrentShadow_mc.Destroy();
				mAsset_mc.removeChild(mCurrentShadow_mc);
				mCurrentShadow_mc = null;
			}
		}

		private void RemoveTotal()
		{
			if (mTotal_mc != null)
			{
				mTotal_mc.Destroy();
				mAsset_mc.removeChild(mTotal_mc);
				mTotal_mc = null;
			}

			if (mTotalShadow_mc != null)
			{
				mTotalShadow_mc.Destroy();
				mAsset_mc.removeChild(mTotalShadow_mc);
				mTotalShadow_mc = null;
			}
		}

		/// <summary>
		/// The total stays at its own x, and the current number is placed to its left. For example,
		/// with the total at 0, its shadow at 4 and 60 wide, the current number goes to -4 - 60 - 2
		/// = -66 and its shadow to -62.
		/// </summary>
		private void UpdateAlignRightPosition()
		{
			mTotalShadow_mc.x = mTotal_mc.x + SHADOW_OFFSET_Y;
			mCurrent_mc.x = -mTotalShadow_mc.x - mTotalShadow_mc.width - 2f;
			mCurrentShadow_mc.x = mCurrent_mc.x + SHADOW_OFFSET_Y;
		}

		/// <summary>
		/// The current number stays put, and the total follows its shadow with a 5-unit gap. For
		/// example, with the current number at 0, its shadow is at 4; if the shadow is 40 wide, the
		/// total goes to 49 and its shadow to 53.
		/// </summary>
		private void UpdateAlignLeftPosition()
		{
			mCurrentShadow_mc.x = mCurrent_mc.x + SHADOW_OFFSET_Y;
			mTotal_mc.x = mCurrentShadow_mc.x + mCurrentShadow_mc.width + 5f;
			mTotalShadow_mc.x = mTotal_mc.x + SHADOW_OFFSET_Y;
		}

		private BitmapFontDisplay CreateitmapFontDisplay(NumberStyle style, float y = 0f)
		{
			var scale = 1f;
			var item = BitmapFontDisplay.Create(
				LinkageSWF.MAIN_NUMBERS,
				style,
				mAlign,
				scale);

			item.y = y;
			item.Size = mTextSize;

			return item;
		}

		/// <summary>
		/// This constant is used both as the shadow's y offset and as its x shift in the layout
		/// methods.
		/// </summary>
		private const float SHADOW_OFFSET_Y = 4f;

		private BitmapFontDisplay mTotal_mc;
		private BitmapFontDisplay mTotalShadow_mc;

		private BitmapFontDisplay mCurrent_mc;
		private BitmapFontDisplay mCurrentShadow_mc;

		private int mTextSize;
		private Align mAlign;
		private NumberStyle mNumberStyle;
	}
}
