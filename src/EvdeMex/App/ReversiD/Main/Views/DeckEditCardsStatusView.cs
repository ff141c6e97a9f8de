/*
 * Shows the deck-edit status strip: a footer of card slots, a labels view with total HP, attack
 * and cost, and auto, complete and clear buttons, all built on one asset from the deck library.
 * The constructor builds every child before UpdateButtons runs, because that step reads the card
 * count and both buttons. Card adds and removes go straight to the slot view, while Update and
 * ClearAll refresh the labels and then swap which of the auto and complete buttons is shown. Each
 * button press just calls the matching action passed to the constructor.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class DeckEditCardsStatusView : AppDisplayObjectContainer
	{
		private UIShiftDownButton mAutoButton;
		private UIShiftDownButton mCompleteButton;
		private UIShiftDownButton mClearButton;
		private DeckEditStatusLabelsView mLabels_mc;
		private CardBoxFooterSlotView mCards_mc;
		
		public DeckEditCardsStatusView(Action autoCallback, Action completeCallback, Action clearCallback)
		{
			//----------------------------------
			// init
			AddChildren(autoCallback, completeCallback, clearCallback);
			// Must follow AddChildren, since it needs the card slot view and both buttons to
			// exist.
			UpdateButtons();
			Layout();
		}

		public override void Destroy()
		{
			//----------------------------------
			// destroy

			mCards_mc.Destroy();
			mClearButton.Destroy();
			mCompleteButton.Destroy();
			mAutoButton.Destroy();
			
			base.Destroy();
		}
		
		public void ClearAll()
		{
			mLabels_mc.ClearAll();
			mCards_mc.ClearAll();
			
			UpdateButtons();
			EnableCompleteButton(true);
		}
		
		public void EnableCompleteButton(bool enabled)
		{
			// The flag only chooses the colour, white or the complete button's disabled colour,
			// and that colour goes to both the complete and auto buttons.
			Color color = enabled ? Color.white : mCompleteButton.DisabledColor;
			
			mCompleteButton.DefaultColor = color;
			mAutoButton.DefaultColor = color;
			mCompleteButton.Enabled = true;
			mAutoButton.Enabled = true;
		}
		
		public void Update(int totalHP, int totalCost, int totalAtk, int maxCost)
		{
			mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
			// Button visibility is refreshed here and in ClearAll but not in AddCard or
			// RemoveCard, so it follows the card count as of the last Update or ClearAll call.
			UpdateButtons();
		}
		
		public void AddCard(ImmutableCardModel card)
		{
			mCards_mc.AddCard(card);
		}
		
		public void RemoveCard(ImmutableCardModel card)
		{
			mCards_mc.RemoveCard(card);
		}

		public int Count
		{
			get { return mCards_mc.Cards.Count; }
		}
		
		//================================================
		// private
		public MovieClip AutoButton
		{
			// Looks the clip up in the asset on every read instead of caching it.
			get { return AsMovieClip(mAsset_mc, "auto_btn"); }
		}
		
		private void AddChildren(Action autoCallback, Action completeCallback, Action clearCallback)
		{
			// Must come first: every lookup and addChild below works on the asset loaded here.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardsViewStatus"));
			
			InitAutoButton(autoCallback);
			InitCompleteButton(completeCallback);
			InitClearButton(clearCallback);
			AddCardsView();
			AddLabels();
		}
		
		private void AddLabels()
		{
			mLabels_mc = new DeckEditStatusLabelsView();
			mAsset_mc.addChild(mLabels_mc);
			mLabels_mc.x = 0f;
			mLabels_mc.y = 0f;
		}
		
		private void AddCardsView()
		{
			mCards_mc = new CardBoxFooterSlotView(
				CardSlotStyle.DECK_EDIT_SLOT
			);
			
			mAsset_mc.addChild(mCards_mc);
			mCards_mc.x = 195;
			mCards_mc.y = 88;
		}
		
		private void InitAutoButton(Action callback)
		{
			mAutoButton = new UIShiftDownButton(AutoButton, (UIButton sender) => 
				{
					callback();
				}
			);
		}
		
		private void InitCompleteButton(Action callback)
		{
			MovieClip asset = AsMovieClip(mAsset_mc, "complete_btn");
			
			mCompleteButton = new UIShiftDownButton(asset, (UIButton sender) => 
				{
					callback();
				}
			);
		}
		
		private void InitClearButton(Action callback)
		{
			MovieClip asset = AsMovieClip(mAsset_mc, "clear_btn");
			
			mClearButton = new UIShiftDownButton(asset, (UIButton sender) => 
				{
					callback();
				}
			);
		}
		
		private void UpdateButtons()
		{
			// Exactly one of the two buttons is visible: with 15 cards auto shows and complete
			// hides, and at 16 or more complete shows instead.
			mAutoButton.Asset.visible = mCards_mc.Cards.Count < 16;
			mCompleteButton.Asset.visible = !mAutoButton.Asset.visible;
		}
	}
}
