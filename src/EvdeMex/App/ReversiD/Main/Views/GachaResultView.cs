using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The cards drawn, face down in a grid, turned over one after another. A card of rarity A or
	/// higher is not turned here: the rarity callback gets its index (the screen shows it with its
	/// own presentation) and ShowNextCard goes on after it. When every card is face up the shown
	/// callback runs. A tap on a face-up card asks for its detail; the close button closes.
	/// </summary>
	public class GachaResultView : AppDisplayObjectContainer
	{
		private const int COLUMNS = 4;
		private const float CARD_MARGIN = 20f;
		private const float TURN_SECONDS = 0.15f;
		private const RarityType RARITY_PRESENTED = RarityType.A;

		private List<ImmutableCardModel> mCards;
		private Action<int> mRarityCallback;
		private Action mShownCallback;
		private Action mCloseCallback;
		private Action<int> mDetailCallback;

		private List<CardThumbnail> mThumbnails = new List<CardThumbnail>();
		private DisplayObjectContainer mCards_mc;
		private UIShiftDownButton mCloseButton;
		private int mNextIndex;
		private Coroutine mStartTask;

		public GachaResultView(List<ImmutableCardModel> cards, Action<int> rarityCallback, Action shownCallback, Action closeCallback, Action<int> detailCallback)
		{
			mCards = cards;
			mRarityCallback = rarityCallback;
			mShownCallback = shownCallback;
			mCloseCallback = closeCallback;
			mDetailCallback = detailCallback;

			AddChildren();
			Layout();
			// The cards start turning once the screen holds the view.
			mStartTask = UnityUtils.StartCoroutine(StartShowing());
		}

		public override void Destroy()
		{
			if (mStartTask != null) {
				UnityUtils.StopCoroutine(mStartTask);
				mStartTask = null;
			}
			RemoveTweens();
			foreach (var thumbnail in mThumbnails) {
				thumbnail.Destroy();
			}
			mThumbnails.Clear();
			mCloseButton.Destroy();
			mRarityCallback = null;
			mShownCallback = null;
			mCloseCallback = null;
			mDetailCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Turns the next card over (after a card shown by the rarity presentation, that card
		/// first).
		/// </summary>
		public void ShowNextCard()
		{
			if (mNextIndex > 0 && mNextIndex <= mThumbnails.Count) {
				mThumbnails[mNextIndex - 1].ShowFront();
			}
			while (mNextIndex < mCards.Count) {
				int index = mNextIndex++;
				var card = mCards[index];
				if (card.RarityType >= RARITY_PRESENTED && mRarityCallback != null) {
					mRarityCallback(index);
					return;
				}
				mThumbnails[index].ShowFront();
				FadeIn(mThumbnails[index], TURN_SECONDS, TURN_SECONDS * index);
			}
			mCloseButton.Asset.visible = true;
			if (mShownCallback != null) {
				var callback = mShownCallback;
				mShownCallback = null;
				callback();
			}
		}

		/// <summary>
		/// Shows the card at index again (after its detail changed it).
		/// </summary>
		public void ReloadAtIndex(int index)
		{
			if (index < 0 || index >= mThumbnails.Count) {
				return;
			}
			mThumbnails[index].Update(mCards[index]);
		}

		public override void Lock(bool isLock)
		{
			base.Lock(isLock);
			mCards_mc.mouseChildrenEnabled = !isLock;
			mCloseButton.Enabled = !isLock;
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaResultView"));

			mCards_mc = new DisplayObjectContainer();
			mAsset_mc.addChild(mCards_mc);
			int columns = Math.Min(COLUMNS, Math.Max(1, mCards.Count));
			mCards_mc.x = -(columns * (CardThumbnail.WIDTH + CARD_MARGIN) - CARD_MARGIN) * 0.5f;
			for (int i = 0; i < mCards.Count; i++) {
				var thumbnail = CardThumbnail.Create(OnSelectCard, false);
				thumbnail.Update(mCards[i]);
				thumbnail.ShowBack();
				thumbnail.x = (i % COLUMNS) * (CardThumbnail.WIDTH + CARD_MARGIN);
				thumbnail.y = (i / COLUMNS) * (CardThumbnail.HEIGHT + CARD_MARGIN);
				mCards_mc.addChild(thumbnail);
				mThumbnails.Add(thumbnail);
			}

			var close_mc = AsMovieClip(mAsset_mc, "close_btn");
			close_mc.y = mCards_mc.y + ((mCards.Count + COLUMNS - 1) / COLUMNS) * (CardThumbnail.HEIGHT + CARD_MARGIN) + 40f;
			close_mc.visible = false;
			mCloseButton = new UIShiftDownButton(close_mc, sender => {
				if (mCloseCallback != null) {
					mCloseCallback();
				}
			});
		}

		private System.Collections.IEnumerator StartShowing()
		{
			yield return new WaitForSeconds(0.3f);
			mStartTask = null;
			ShowNextCard();
		}

		private void OnSelectCard(CardThumbnail thumbnail)
		{
			int index = mThumbnails.IndexOf(thumbnail);
			// Cards still face down are not opened.
			if (index < 0 || index >= mNextIndex || mDetailCallback == null) {
				return;
			}
			mDetailCallback(index);
		}
	}
}
