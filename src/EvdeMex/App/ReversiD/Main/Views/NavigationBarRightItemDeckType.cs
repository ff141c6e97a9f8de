/*
 * Shows a deck type plate holding a frame-selected deck icon and a short name, with an optional
 * info button and an optional tappable title area. The constructor adds the plate, narrows it by
 * 75 and shows the given deck type. Update can be called later to switch the type. Each
 * Set...Callback method replaces any earlier button, and passing null only removes it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemDeckType : NavigationBarRightItem
	{
		private UIShiftDownButton mInfoButton;
		private UIButton mTitleButton;

		private MovieClip mPlate_mc;
		private MovieClip mContainer_mc;
		private MovieClip mInfo_btn;
		private MovieClip mDeckIcon_mc;
		private UnityTTFBitmapTextField mTitle_txt;

		public NavigationBarRightItemDeckType(DeckType deckType)
		{
			AddChildren();
			// Layout reads the plate's children, so it must come after AddChildren.
			Layout();
			Update(deckType);
		}

		public override void Destroy()
		{
			DestroyTitleButton();
			DestroyInfoButton();
			base.Destroy();
		}

		public void Update(DeckType deckType)
		{			
			// The icon frame is chosen by the deck type's numeric value.
			mDeckIcon_mc.gotoAndStop((int)deckType);
			mTitle_txt.text = DeckHelper.GetDeckTypeShortName(deckType);
		}

		public void SetTitleSelectCallback(Action callback)
		{
			// Clears any earlier title button so that only one stays on the container.
			DestroyTitleButton();

			if(callback != null)
			{
				mTitleButton = new UIButton(mContainer_mc, (sender) => {
					callback();
				});
			}
		}

		public void SetInfoSelectCallback(Action callback)
		{
			DestroyInfoButton();
			// The info button is visible only while a callback is set.
			mInfo_btn.visible = callback != null;

			if(callback != null)
			{
				mInfoButton = new UIShiftDownButton(mInfo_btn, (sender) => {
					callback();
				});
			}
		}

		protected override void Layout()
		{
			const int LAYOUT_FOR_INFO_BUTTON_X = 75;
			base.Layout();
			// Replaces the 994, 20 position that the base AddAsset set.
			mAsset_mc.x = 1024;
			mAsset_mc.y = -5;

			MovieClip base_mc = AsMovieClip(mContainer_mc, "base_mc");
			MovieClip m_mc = AsMovieClip(base_mc, "m_mc");
			// Shrinks the middle of the plate's base by 75 and moves the right cap and the info
			// button left by the same amount, so the pieces stay joined.
			m_mc.width = m_mc.width - LAYOUT_FOR_INFO_BUTTON_X;
			MovieClip r_mc = AsMovieClip(base_mc, "r_mc");
			r_mc.x = r_mc.x - LAYOUT_FOR_INFO_BUTTON_X;
			mInfo_btn.x = mInfo_btn.x - LAYOUT_FOR_INFO_BUTTON_X;
			// Runs after the resizing, so the narrowed plate ends at the asset origin, x 1024.
			mPlate_mc.x = -mPlate_mc.width;
		}

		private void AddChildren()
		{
			AddAsset();

			mPlate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "DeckTypePlate");
			mAsset_mc.addChild(mPlate_mc);

			mInfo_btn = AsMovieClip(mPlate_mc, "info_btn");
			// Hidden until SetInfoSelectCallback receives a callback.
			mInfo_btn.visible = false;
			mContainer_mc = AsMovieClip(mPlate_mc, "container_mc");
			mDeckIcon_mc = AsMovieClip(mContainer_mc, "icons_mc");
			// Stopped so the icon does not play through its frames before Update picks one.
			mDeckIcon_mc.stop();

			AddTitle(mContainer_mc);
		}

		private void AddTitle(MovieClip container_mc)
		{
			const int SIZE = 38;
			const int OFFSET_X = 82;
			const int OFFSET_Y = 25;
			const int WIDTH = 400;
			const float LETTER_SPACING = 1.20F;

			// Left-aligned title at size 38 with 1.2 letter spacing, placed at 82, 25 inside the
			// container.
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT
				, SIZE, TextFieldAlign.LEFT, false, LETTER_SPACING
			);

			mTitle_txt = ReversidText.CreateField(format);
			mTitle_txt.x = OFFSET_X;
			mTitle_txt.y = OFFSET_Y;
			mTitle_txt.width = WIDTH;
			container_mc.addChild(mTitle_txt);
		}

		private void DestroyInfoButton()
		{
			if(mInfoButton != null)
			{
				mInfoButton.Destroy();
				mInfoButton = null;
			}
		}

		private void DestroyTitleButton()
		{
			if(mTitleButton != null)
			{
				mTitleButton.Destroy();
				mTitleButton = null;
			}
		}
	}
}
