/*
 * Lays out an optional icon at the origin with a text label beside or over it, inside a plain
 * asset. The label field is taken from TTFCache when the view is built and returned there on
 * Destroy. The icon belongs to this view from the moment Update receives it until the next Update
 * or Destroy removes it. LabelColor and LabelAlign write straight through to the field's text
 * format, so both need the field to exist, which the constructor ensures.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Caches;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using UnityEngine;
	public class IconLabel : AppDisplayObjectContainer
	{
		public static readonly Color DEFAULT_COLOR = ColorUtils.HexToColor(0x222222);

		private DisplayObject mIcon_mc;
		private UnityTTFBitmapTextField mLabel_txt;

		private Color mColor = DEFAULT_COLOR;
		private int mAlign = TextFieldAlign.LEFT;

		public IconLabel(float maxWidth)
		{
			AddChildren(maxWidth);
		}

		public Color LabelColor
		{
			get { return mColor; }
			set
			{
				mColor = value;
				mLabel_txt.textFormat.color = mColor;
			}
		}

		public int LabelAlign
		{
			get { return mAlign; }
			set
			{
				mAlign = value;
				mLabel_txt.textFormat.align = mAlign;
				// Left-aligned text starts at x 65, leaving room for an icon at x 0. Any other
				// alignment starts at 0 and uses the full maxWidth.
				mLabel_txt.x = mAlign == TextFieldAlign.LEFT ? 65 : 0;
			}
		}

		public override void Destroy()
		{
			RemoveIcon();
			RemoveLabel();
			base.Destroy();
		}

		public void Update(DisplayObject icon_mc, string label)
		{
			RemoveIcon();
			mIcon_mc = icon_mc;
			if (mIcon_mc != null)
			{
				mAsset_mc.addChild(mIcon_mc);
				mIcon_mc.x = 0;
				mIcon_mc.y = 0;
			}
			// A null label shows "-". A null icon leaves no icon but still clears the old one.
			mLabel_txt.text = label ?? "-";
		}

		private void AddChildren(float maxWidth)
		{
			AddAsset();
			AddLabel(maxWidth);
		}

		private void AddLabel(float maxWidth)
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, mColor, 32, LabelAlign, false, 1.2f);
			mLabel_txt = TTFCache.Get(TTFCacheKey.COMMON, format);
			mAsset_mc.addChild(mLabel_txt);
			mLabel_txt.y = 7;
			mLabel_txt.width = maxWidth;
			// Reapplies the current alignment through the setter so the field's x matches it; the
			// format above only carried the alignment value.
			LabelAlign = mAlign;
		}

		private void RemoveIcon()
		{
			if (mIcon_mc != null)
			{
				// Only AppDisplayObjectContainer icons get Destroy called, but every icon is
				// detached from the asset.
				if (mIcon_mc is AppDisplayObjectContainer)
				{
					(mIcon_mc as AppDisplayObjectContainer).Destroy();
				}
				mAsset_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
		}

		private void RemoveLabel()
		{
			if (mLabel_txt != null)
			{
				TTFCache.Cache(mLabel_txt);
				mLabel_txt = null;
			}
		}

	}
}
