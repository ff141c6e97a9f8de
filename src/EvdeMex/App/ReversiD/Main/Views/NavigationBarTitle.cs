/*
 * Navigation bar title made of drop-shadow text with an optional frame-selected icon to its left.
 * As with the subtitle, the text views come from a static queue shared by every title: one is
 * built only when the queue is empty, and Destroy returns it, guarded against running twice. Style
 * and color changes copy the label's or the shadow's text format, edit it and assign it back.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarTitle : AppDisplayObjectContainer
	{
		private static Queue<DropshadowTextView> mCachedTexts;
		
		private bool mDestroy;
		private DropshadowTextView mText_mc;
		private MovieClip mIcon_mc;

		static NavigationBarTitle()
		{
			mCachedTexts = new Queue<DropshadowTextView>();
		}

		public NavigationBarTitle()
		{
			AddChildren();
		}

		private static DropshadowTextView CreateText()
		{
			if(mCachedTexts.Count == 0)
			{
				TextFormat format = new TextFormat();
				format.size = 48F;
				format.color = ReversidText.COLOR_BROWN_LIGHT;
				format.font = ReversidText.FONT_MINCYO;

				float width = 1024F;
				// Room for three lines at the default size: 48 × 3 = 144.
				float height = format.size * 3F;
				float x = 0F;
				float y = 4F;

				DropshadowTextView text = new DropshadowTextView(format, width, height, x, y
				);
				mCachedTexts.Enqueue(text);
			}

			return mCachedTexts.Dequeue();
		}

		public override void Destroy()
		{
			if(mDestroy)
			{
				return ;
			}
			mDestroy = true;
			// The text is not cleared here, so a reused view keeps its last string until Text is
			// set.
			mCachedTexts.Enqueue(mText_mc);
			base.Destroy();
		}

		public string Text
		{
			get
			{ 
				return mText_mc.Text;
			}
			set
			{ 
				mText_mc.Text = value;
			}
		}
		
		public Color TitleColor
		{
			get
			{ 
				return mText_mc.Label.textFormat.color;
			}
			set
			{ 
				// Skips reassigning the format when the color is unchanged.
				if(TitleColor == value)
				{
					return ;
				}

				TextFormat format = mText_mc.Label.textFormat;
				format.color = value;
				mText_mc.Label.textFormat = format;
			}
		}

		public void ChangeStyle(float size, Color labelColor, Color shadowColor, bool dropShadow)
		{
			TextFormat labelFormat = mText_mc.Label.textFormat;
			labelFormat.color = labelColor;
			labelFormat.size = size;
			mText_mc.Label.textFormat = labelFormat;
			TextFormat shadowFormat = mText_mc.Shadow.textFormat;
			shadowFormat.color = shadowColor;
			shadowFormat.size = size;
			mText_mc.Shadow.textFormat = shadowFormat;
			// The size goes to both label and shadow so the shadow stays aligned; passing false
			// for dropShadow only hides the shadow.
			mText_mc.Shadow.visible = dropShadow;
		}

		public void UpdateIcon(NavigationBarTitleIcon newIcon)
		{
			AddIcon(newIcon);
		}

		public NavigationBarTitleIcon Icon { get; private set; }

		private void AddChildren()
		{
			AddAsset();
			AddText();
		}

		private void AddText()
		{
			mText_mc = CreateText();
			mAsset_mc.addChild(mText_mc);
			mText_mc.x = 0;
			mText_mc.y = 36;
		}

		private void AddIcon(NavigationBarTitleIcon newIcon)
		{
			// Icon starts at the enum's default value, so asking for that value first returns here
			// and leaves the text at x 0.
			if(Icon == newIcon)
			{
				return ;
			}

			// Icon is recorded before the clip is created, so it stays set even if creation fails
			// below.
			Icon = newIcon;
			RemoveIcon();

			if(Icon == NavigationBarTitleIcon.NONE)
			{
				return ;
			}

			mIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_NavigationBar");

			if(mIcon_mc == null)
			{
				return ;
			}

			mAsset_mc.addChild(mIcon_mc);
			// The icon frame is chosen by the enum's numeric value.
			mIcon_mc.gotoAndStop((int)Icon);

			// Moves the text right to clear the icon.
			mText_mc.x = 106;
		}

		private void RemoveIcon()
		{
			if(mIcon_mc != null)
			{
				mAsset_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}

			// With no icon, the text sits at x 10.
			mText_mc.x = 10;
		}
	}
}
