/*
 * Builds the card box top menu from a SWF clip. It has seven buttons in the deck section and three
 * in the other section, and each one sends its Content value to the selected callback. The helper
 * button also shows one thumbnail for each tribe that has a helper set. The power-up button gets a
 * Lilia icon when one is required. The constructor builds the children, scales the clip in Layout
 * and then wraps it in a scroll view. Menu highlight events turn button highlights on and off
 * until Destroy unregisters the handler.
 */
using pumpkin.display;
using System;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardBoxTopView : AppDisplayObjectContainer
	{
		private float mPaddingTop;
		private Rect mContentRect;
		private float mResizedScale;
		private Action<Content> mSelectedCallback;

		private UIButton mDeckButton;
		private UIButton mEvolutionButton;
		private UIButton mEvolutionBoxButton;
		private UIButton mPowerUpButton;
		private UIButton mSaleButton;
		private UIButton mStockDeckButton;
		private UIButton mProsessionCardBoxButton;
		private UIButton mHelperButton;
		private UIButton mNotificationButton;
		private UIButton mStampButton;

		private MovieClip mContent_mc;
		private ScrollView mScrollView_mc;

		private CardThumbnail mGodThumb_mc;
		private CardThumbnail mDemonThumb_mc;
		private CardThumbnail mDragonThumb_mc;

		public CardBoxTopView(float paddingTop, Rect contentRect, Action<Content> selectedCallback)
		{
			mPaddingTop = paddingTop;
			mContentRect = contentRect;
			// Content is designed at a width of 1024, so a content rect 768 wide gives a scale of
			// 0.75.
			mResizedScale = mContentRect.width / 1024f;
			mSelectedCallback = selectedCallback;

			// Layout must scale mContent_mc before AddScrollView reads its width and height for
			// centering and content size.
			AddChildren();
			Layout();
			AddScrollView();

			MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);
			// Applies the current highlight state at creation; later changes arrive through
			// OnMenuHighlightEvent.
			CheckHighlights();
		}

		public override void Destroy()
		{
			// Unregisters first so no highlight event reaches buttons that are being destroyed.
			MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);
			mDeckButton.Destroy();
			mEvolutionButton.Destroy();
			mEvolutionBoxButton.Destroy();
			mPowerUpButton.Destroy();
			mSaleButton.Destroy();
			mStockDeckButton.Destroy();
			mProsessionCardBoxButton.Destroy();
			mHelperButton.Destroy();
			mNotificationButton.Destroy();
			mStampButton.Destroy();
			// A thumbnail is null when the user has no helper for that tribe.
			if (mGodThumb_mc != null) mGodThumb_mc.Destroy();
			if (mDemonThumb_mc != null) mDemonThumb_mc.Destroy();
			if (mDragonThumb_mc != null) mDragonThumb_mc.Destroy();

			base.Destroy();
		}

		#region Layout
		protected override void Layout()
		{
			Scale(mContent_mc, mResizedScale);
			base.Layout();
		}
		#endregion
		#region Children
		private void AddChildren()
		{
			AddAsset(null);
			mContent_mc = Assets.LinkageSWF.CreateMovieClip(Assets.LinkageSWF.CARD_BOX_TOP, "CardBoxTopView");
			mAsset_mc.addChild(mContent_mc);
			var deckBoxPlateParent_mc = AsMovieClip(mContent_mc, "deck_mc");
			mDeckButton = CreateButton(deckBoxPlateParent_mc, "deck_btn", Content.DECK_FORMATION);
			mEvolutionButton = CreateButton(deckBoxPlateParent_mc, "evolution_btn", Content.CARD_BOX_EVOLUTION_TOP);
			mEvolutionBoxButton = CreateButton(deckBoxPlateParent_mc, "evolutionBox_btn", Content.EVOLUTION_BOX);
			mPowerUpButton = CreateButton(deckBoxPlateParent_mc, "powerUp_btn", Content.CARD_BOX_POWER_UP_TOP);
			mSaleButton = CreateButton(deckBoxPlateParent_mc, "sale_btn", Content.CARD_BOX_SALE);
			mStockDeckButton = CreateButton(deckBoxPlateParent_mc, "deckStorage_btn", Content.STOCK_DECK_LIST);
			mProsessionCardBoxButton = CreateButton(deckBoxPlateParent_mc, "possessionCard_btn", Content.CARD_BOX_POSSESSION);
			var deckBoxPlate_mc = AsMovieClip(deckBoxPlateParent_mc, "deckPlate_mc");
			StitchedFrameView.AddStitchedFrameViewWithGuide("deckguideframe", deckBoxPlate_mc, ReversiD.Common.Views.ColorUtils.HexToColor(0xAF1919),
				StitchedFrameView.WidthType.FULL, false);

			var cardBoxOtherParent_mc = AsMovieClip(mContent_mc, "other_mc");
			mHelperButton = CreateButton(cardBoxOtherParent_mc, "helper_btn", Content.CARD_BOX_HELPER_LIST);
			// Must come after mHelperButton is created, because the thumbnails are added into that
			// button's asset.
			AddHelper();
			mStampButton = CreateButton(cardBoxOtherParent_mc, "stamp_btn", Content.STAMP_TOP);
			mNotificationButton = CreateButton(cardBoxOtherParent_mc, "notification_btn", Content.CARD_BOX_EVENT_NOTIFICATION);
			var notificationPlate_mc = AsMovieClip(cardBoxOtherParent_mc, "otherPlate_mc");
			StitchedFrameView.AddStitchedFrameViewWithGuide("otherguideframe", notificationPlate_mc, ReversiD.Common.Views.ColorUtils.HexToColor(0x14487E),
				StitchedFrameView.WidthType.FULL, false);

			// The Lilia icon is added only when the helper reports it is needed for the power-up
			// status bit.
			if (Main.Helpers.LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.POWER_UP))
			{
				AddLiliaIconToPowerUpButton();
			}
		}

		private void AddScrollView()
		{
			float viewWidth = mContentRect.width;
			float viewHeight = mContentRect.height;
			// A padding of 0 means the default top margin from LayoutUtils is used.
			float viewPaddingTop = (mPaddingTop == 0f ? ReversiD.Utils.LayoutUtils.CONTENT_TOP_MARGIN : mPaddingTop);

			mScrollView_mc = new ScrollView(viewWidth, viewHeight, viewPaddingTop);
			mScrollView_mc.AddItem(mContent_mc);
			// Centers the scaled clip horizontally; for example, a view 768 wide and content 700
			// wide give x = 34.
			mContent_mc.x = (viewWidth - mContent_mc.width) * 0.5f;// 中央に配置

			// Only the height comes from the scaled clip; the width stays the view width.
			mScrollView_mc.ContentSize = new Vector2(viewWidth, mContent_mc.height);
			mScrollView_mc.ScrollBarHidden = true;

			// Added at index 0 so the scroll view sits behind the other children of the asset.
			mAsset_mc.addChildAt(mScrollView_mc, 0);
			mScrollView_mc.x = mContentRect.x;
			mScrollView_mc.y = mContentRect.y;
		}

		private void AddHelper()
		{
			mGodThumb_mc = CreateHelperThumbnail(Tribe.GOD, 188f);
			mDemonThumb_mc = CreateHelperThumbnail(Tribe.DEMON, 328f);
			mDragonThumb_mc = CreateHelperThumbnail(Tribe.DRAGON, 468f);
		}

		private CardThumbnail CreateHelperThumbnail(Tribe tribe, float x)
		{
			// Helper is indexed by tribe, and a null entry produces no thumbnail, so the method
			// returns null.
			ImmutableCardModel card = UserManager.Instance.User.Helper[tribe];
			if (card != null)
			{
				var result = CardThumbnail.Create(null, false, false);
				result.Update(card, CardSort.GETTIME, 0f);
				result.x = x;
				result.y = 40f;
				// The three thumbnails sit 140 apart (x 188, 328 and 468) at y 40, shrunk to 0.62.
				Scale(result, 0.62f);
				mHelperButton.Asset.addChild(result);
				return result;
			}
			return null;
		}

		private void AddLiliaIconToPowerUpButton()
		{
			var icon = new LiliaIcon();
			// Places the icon 50 units in from the right edge of the power-up button asset, 5 from
			// its top.
			icon.x = mPowerUpButton.Asset.width - 50;
			icon.y = 5;
			mPowerUpButton.Asset.addChild(icon);
		}
		#endregion
		#region Button
		private UIButton CreateButton(MovieClip target_mc, string btnName, Content content)
		{
			// Each lambda captures its own Content, so a tap reports the section that button
			// belongs to.
			var button = new UIControls.UIShiftDownButton(AsMovieClip(target_mc, btnName),
				sender =>
				{
					mSelectedCallback(content);
				});
			return button;
		}
		#endregion
		#region Highlight
		private void CheckHighlights()
		{
			UpdateHighlightAt(mPowerUpButton, MenuHighlightScheduler.PowerUpEnabled);
			UpdateHighlightAt(mSaleButton, MenuHighlightScheduler.SaleEnabled);
			UpdateHighlightAt(mEvolutionButton, MenuHighlightScheduler.EvolutionEnabled);
			UpdateHighlightAt(mEvolutionBoxButton, MenuHighlightScheduler.EvoItemEnabled);
		}

		private void UpdateHighlightAt(UIButton btn, bool enabled)
		{
			if (btn == null) return;

			// An enabled target creates the highlight and a disabled one removes it.
			if (enabled) btn.GenerateHighlight();
			else btn.DestroyHighlight();
		}

		private void UpdateHighlightAt(Dictionary<MenuHighlightTarget, bool> info, MenuHighlightTarget target, UIButton btn)
		{
			// Only targets present in the update are touched; the other buttons keep their current
			// highlight.
			if (info.ContainsKey(target))
			{
				UpdateHighlightAt(btn, info[target]);
			}
		}

		private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
		{
			var updatedInfo = args.UpdatedInfo;
			// Four highlight targets map to four buttons; the remaining buttons are never
			// highlighted here.
			UpdateHighlightAt(updatedInfo, MenuHighlightTarget.POWER_UP, mPowerUpButton);
			UpdateHighlightAt(updatedInfo, MenuHighlightTarget.SALE, mSaleButton);
			UpdateHighlightAt(updatedInfo, MenuHighlightTarget.EVOLUTION, mEvolutionButton);
			UpdateHighlightAt(updatedInfo, MenuHighlightTarget.EVOITEM, mEvolutionBoxButton);
		}
		#endregion
	}
}
