/*
 * Base view for one right-hand navigation bar item: a bitmap-font number with a drop shadow, an
 * optional icon to its left, an optional new-badge on that icon, and an optional transparent hit
 * area with a button. Subclasses call AddAsset first, then AddIcon and AddBitmapFontDisplay, and
 * optionally AddButton. Setting Text then places the icon and resizes the hit area. Each instance
 * subscribes to the user manager's update event when built and unsubscribes in Destroy.
 * OnUpdateUserData is the hook that subclasses override to refresh their value.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using Zenject;
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItem : AppDisplayObjectContainer
	{
		protected MovieClip mIcon_mc;
		protected NewIcon mNewIcon;

		private BitmapFontDisplay mText_mc;
		private BitmapFontDisplay mShadow_mc;
		private MovieClip mHitArea_mc;
		private UIButton mButton;
		private string mText;

		public NavigationBarRightItem()
		{
			UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
		}

		public string Text
		{
			get
			{
				return mText;
			}
			set
			{
				mText = value;
				// Requires AddBitmapFontDisplay to have run; the shadow gets the same string so
				// the two stay in step.
				mText_mc.String = mText;
				mShadow_mc.String = mText;

				if(mIcon_mc != null)
				{
					mIcon_mc.visible = true;
					// The text is right-aligned at its x, so the icon's right edge ends 16 left of
					// the text's left edge; e.g. text x 0, width 100 and icon width 40 give icon x
					// -156.
					mIcon_mc.x = mText_mc.x - mText_mc.width - mIcon_mc.width - 16F;
				}

				UpdateHitAreaButton();
			}
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;

			// Text and shadow are always created together, so one check covers both.
			if(mText_mc != null)
			{
				mText_mc.Destroy();
				mShadow_mc.Destroy();
			}

			RemoveButton();
			RemoveNewIcon();
			base.Destroy();
		}

		protected virtual float GetTextRightMargin()
		{
			return 0F;
		}

		protected override void AddAsset(MovieClip asset = null)
		{
			base.AddAsset(asset);
			mAsset_mc.x = 994F;
			mAsset_mc.y = 20F;
		}

		protected virtual void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{
		}

		protected void AddIcon(MovieClip icon, float scale = 1F)
		{
			mIcon_mc = icon;
			mIcon_mc.visible = false;
			Scale(mIcon_mc, scale);
			mAsset_mc.addChild(mIcon_mc);
		}

		protected void AddButton(Action callback)
		{
			mHitArea_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
			mHitArea_mc.height = 90;
			// With the y of 20 set in AddAsset, this puts the hit area's top at -30, which is 10
			// above this container's origin.
			mHitArea_mc.y = -(mAsset_mc.y + 10);
			// Drawn at alpha 0, so only its bounds matter.
			mHitArea_mc.alpha = 0;
			UpdateHitAreaButton();
			mAsset_mc.addChild(mHitArea_mc);

			// The button wraps the whole asset, so the icon, the text and the hit area all trigger
			// the callback.
			mButton = new UIShiftDownButton(mAsset_mc, (sender) => {
				callback();
			}, null);
		}

		protected void AddBitmapFontDisplay(NumberStyle style)
		{
			string[] assetNames = LinkageSWF.MAIN_NUMBERS;
			float kerningScale = 1.1F;
			Align align = Align.RIGHT;
			int size = 48;
			mShadow_mc = BitmapFontDisplay.Create(assetNames, NumberStyle.BLACK100, align, kerningScale);
			mText_mc = BitmapFontDisplay.Create(assetNames, style, align, kerningScale);
			// The shadow sits 4 below the text and is added first, so it is drawn beneath the
			// text.
			mShadow_mc.y = 10F;
			mText_mc.y = 6F;
			mShadow_mc.Size = mText_mc.Size = size;
			mAsset_mc.addChild(mShadow_mc);
			mAsset_mc.addChild(mText_mc);
			// GetTextRightMargin is virtual, so a subclass that returns 90 moves both the text and
			// the shadow 90 to the left.
			mText_mc.x = -GetTextRightMargin();
			mShadow_mc.x = mText_mc.x;
		}

		protected void AddNewIconIfRequired(bool isRequired)
		{
			if(!isRequired)
			{
				RemoveNewIcon();
				return;
			}

			// A badge that is already shown is kept, so repeated calls add nothing.
			if(mNewIcon != null)
			{ 
				return;
			}

			mNewIcon = new NewIcon(NewIconType.TAB);
			// Needs AddIcon to have run; the badge starts at the icon's horizontal middle.
			mNewIcon.x = mIcon_mc.width * 0.5F;
			mIcon_mc.addChild(mNewIcon);
		}

		protected void RemoveButton()
		{
			if(mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
		}

		protected void RemoveNewIcon()
		{
			if(mNewIcon != null)
			{
				mNewIcon.Destroy();
				mIcon_mc.removeChild(mNewIcon);
				mNewIcon = null;
			}
		}

		protected void UpdateHitAreaButton()
		{
			if(mHitArea_mc == null)
			{
				return;
			}

			// The hit area runs from 50 left of the icon to 50 past the icon-plus-text width; e.g.
			// icon x -156, icon width 40 and text width 100 give x -206 and width 240.
			float MARGIN = 50F;
			float BUTTON_WIDTH = 50F;
			float x = -MARGIN;
			float width = MARGIN + BUTTON_WIDTH;

			if(mIcon_mc != null)
			{
				x += mIcon_mc.x;
				width += mIcon_mc.width;
			}

			if(mText_mc != null)
			{
				width += mText_mc.width;
			}

			mHitArea_mc.x = x;
			mHitArea_mc.width = width;
		}
	}
}
