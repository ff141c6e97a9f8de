/*
 * A panel for swapping a deck card. It shows the original card at the left and a new card at the
 * right, each as a thumbnail with its stats, and shows deck totals through a labels view. The
 * caller sets the original with SetOriginalCard, then calls Update with the new card and totals.
 * The new card's thumbnail is drawn only when its UqId differs from the original's. The complete
 * button invokes the callback given to the constructor.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class SwitchCardStatusView : AppDisplayObjectContainer
	{
		public const float PSD_DECK_STATUS_HEADER_HEIGHT = 93f;

		private UIControls.UIShiftDownButton mCompleteButton;
		private ReversiD.Common.Essentials.ImmutableCardModel mOriginalCard;
		private ReversiD.Common.Essentials.ImmutableCardModel mNewCard;
		private CardThumbnailExtend mOriginalThumb_mc;
		private CardThumbnailExtend mNewThumb_mc;
		private DeckEditStatusLabelsView mLabels_mc;
		private MovieClip mTotal_mc;


		/// <summary>
		/// AddChildren must run before Layout so the asset and its children exist. No original card
		/// is set yet, so no original thumbnail is made here.
		/// </summary>
		public SwitchCardStatusView(Action completeCallback)
		{
			AddChildren(completeCallback);
			Layout();
		}

		public override void Destroy()
		{
			mCompleteButton.Destroy();
			base.Destroy();
		}

		public void SetOriginalCard(ReversiD.Common.Essentials.ImmutableCardModel card)
		{
			// The card is stored first because AddOriginalThumbnail reads mOriginalCard and makes
			// nothing while it is null.
			mOriginalCard = card;
			if (mOriginalThumb_mc == null)
			{
				AddOriginalThumbnail();
			}

			// Passing null removes any existing thumbnail, leaving the left slot empty.
			if (mOriginalCard != null)
			{
				mOriginalThumb_mc.Update(mOriginalCard);
			}
			else
			{
				RemoveOriginalThumbnail();
			}
		}

		public void Update(ReversiD.Common.Essentials.ImmutableCardModel newCard, int totalHP, int totalCost, int totalAtk,
			int maxCost)
		{
			// mNewCard must be set before AddNewThumbnail, which rebuilds the right thumbnail from
			// it on each call.
			mNewCard = newCard;
			AddNewThumbnail();
			mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
		}

		public void EnableCompleteButton(bool enabled)
		{
			// The tint is white when enabled and the button's DisabledColor otherwise, applied as
			// the button's default color.
			Color colorVal = enabled ? Color.white : mCompleteButton.DisabledColor;
			mCompleteButton.DefaultColor = colorVal;
			mCompleteButton.Enabled = true;
		}

		public void HideDeckStatus(bool hidden)
		{
			// Either clip may be absent, so each is checked before its visibility is toggled.
			if (mTotal_mc != null)
			{
				mTotal_mc.visible = !hidden;
			}
			if (mLabels_mc != null)
			{
				mLabels_mc.visible = !hidden;
			}
		}

		private void AddChildren(Action completeCallback)
		{
			// The asset is added first because the button, labels and thumbnails below are looked
			// up in, or added to, mAsset_mc.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardViewStatus"));

			InitCompleteButton(completeCallback);
			AddLabels();
			AddOriginalThumbnail();
			mTotal_mc = AsMovieClip(mAsset_mc, "total_mc");
		}

		private void AddLabels()
		{
			mLabels_mc = new DeckEditStatusLabelsView();
			mAsset_mc.addChild(mLabels_mc);
			mLabels_mc.x = 0f;
			mLabels_mc.y = 0f;
		}

		private void AddOriginalThumbnail()
		{
			// Any existing thumbnail is destroyed first, so repeated calls leave at most one
			// original clip.
			RemoveOriginalThumbnail();
			if (mOriginalCard == null)
			{
				return;
			}
			mOriginalThumb_mc = new CardThumbnailExtend();
			mAsset_mc.addChild(mOriginalThumb_mc);
			// The original sits at (43, 103), scaled by 0.73, matching the new card's thumbnail at
			// (472, 103).
			mOriginalThumb_mc.x = 43f;
			mOriginalThumb_mc.y = 103f;
			Scale(mOriginalThumb_mc, 0.73f);
		}

		private void RemoveOriginalThumbnail()
		{
			if (mOriginalThumb_mc != null)
			{
				mOriginalThumb_mc.Destroy();
				mAsset_mc.removeChild(mOriginalThumb_mc);
				mOriginalThumb_mc = null;
			}
		}

		private void AddNewThumbnail()
		{
			// The previous new-card thumbnail is removed on every call, so a null card, or one
			// matching the original, leaves the right side blank.
			if (mNewThumb_mc != null)
			{
				mAsset_mc.removeChild(mNewThumb_mc);
				mNewThumb_mc = null;
			}
			if (mNewCard == null)
			{
				return;
			}
			// For example, an original with UqId 5 and a new card with UqId 5 draws nothing, while
			// a new card with UqId 7 draws a thumbnail.
			if (mOriginalCard == null || (mOriginalCard != null && mNewCard.UqId != mOriginalCard.UqId))
			{
				mNewThumb_mc = new CardThumbnailExtend();
				mAsset_mc.addChild(mNewThumb_mc);
				mNewThumb_mc.Update(mNewCard);
				mNewThumb_mc.x = 472f;
				mNewThumb_mc.y = 103f;
				Scale(mNewThumb_mc, 0.73f);
			}
		}

		private void InitCompleteButton(Action callback)
		{
			MovieClip button_mc = AsMovieClip(mAsset_mc, "complete_btn");
			// The sender is ignored; pressing the button just invokes the constructor's callback.
			mCompleteButton = new UIControls.UIShiftDownButton(button_mc,
				delegate(UIControls.UIButton sender) { callback.Invoke(); }, null);
		}
	}

	/// <summary>
	/// A card thumbnail with stat numbers: base HP, attack and cost values, plus yellow bonus
	/// labels for HP and attack that appear only when the bonus is positive.
	/// </summary>
	class CardThumbnailExtend : AppDisplayObjectContainer {
		public CardThumbnail Thumb;
		
		private BitmapFontDisplay mHP_txt;
		private BitmapFontDisplay mCost_txt;
		private BitmapFontDisplay mATK_txt;
		private BitmapFontDisplay mHPPlus_txt;
		private BitmapFontDisplay mATKPlus_txt;

		public CardThumbnailExtend() {
			const ReversiD.Common.Essentials.NumberStyle STAT_STYLE = ReversiD.Common.Essentials.NumberStyle.CREAM100;
			const ReversiD.Common.Essentials.NumberStyle STAT_PLUS_STYLE = ReversiD.Common.Essentials.NumberStyle.YELLOW100;
			
			const float LABEL_END_X = 481 ;
			const float PLUS_LABEL_END_X = 475;

			const float HP_Y = 147;
			const float ATK_Y = 9;
			const float COST_Y = 78;

			const float FONT_SIZE = 44;
			const float PLUS_FONT_SIZE = 36;
			const float PLUS_POS_Y = 7;

			AddThumb();
			
			// The bonus labels sit 7 units below the rows at y 9 and 78 and end at x 481. The base
			// values on those rows end at x 475 until LayoutPosition moves them. Cost takes the
			// row at y 147.
			mHPPlus_txt = AddLabel(STAT_PLUS_STYLE, PLUS_FONT_SIZE, LABEL_END_X, ATK_Y + PLUS_POS_Y);
			mATKPlus_txt = AddLabel(STAT_PLUS_STYLE, PLUS_FONT_SIZE, LABEL_END_X, COST_Y + PLUS_POS_Y);

			mHP_txt = AddLabel(STAT_STYLE, FONT_SIZE, PLUS_LABEL_END_X, ATK_Y);
			mATK_txt = AddLabel(STAT_STYLE, FONT_SIZE, PLUS_LABEL_END_X, COST_Y);

			mCost_txt = AddLabel(STAT_STYLE, FONT_SIZE, PLUS_LABEL_END_X, HP_Y);
		}

		public void Update(ReversiD.Common.Essentials.ImmutableCardModel card) {
			Thumb.Update(card, CardSort.GETTIME, 0);
			
			mHP_txt.String = string.Format("{0}", card.HP);
			mATK_txt.String = string.Format("{0}", card.ATK);
			// Bonus text reads like (+12). The label is hidden below for a zero or negative bonus.
			mHPPlus_txt.String = string.Format("(+{0})", card.HPPlus);
			mATKPlus_txt.String = string.Format("(+{0})", card.AttackPlus);
			mCost_txt.String = string.Format("{0}", card.Cost);

			mHPPlus_txt.visible = card.HPPlus > 0;
			mATKPlus_txt.visible = card.AttackPlus > 0;
			
			// Layout runs after the texts are set because it measures the bonus labels' widths.
			LayoutPosition();
		}
		
		private BitmapFontDisplay AddLabel(ReversiD.Common.Essentials.NumberStyle style, float fontSize, float toX, float toY) {
			// Each label is created right-aligned from the main number font at scale 1, then
			// resized.
			var label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, ReversiD.Common.Essentials.Align.RIGHT, 1f);
			label.Size= fontSize;
			label.x = toX;
			label.y = toY;
			addChild(label);
			return label;
		}
		
		private void AddThumb() {
			Thumb = CardThumbnail.Create(null, true, false);
			addChild(Thumb);
			Thumb.x = 10;
			Thumb.y = 4;
		}

		private void LayoutPosition() {
			const float plusLabelMargin = 3;
			
			// With a bonus shown, the value ends 3 left of it: a bonus at x 481 with width 60
			// gives 418. Otherwise the value returns to the cost column at 475.
			mHP_txt.x = mHPPlus_txt.visible
				? mHPPlus_txt.x - mHPPlus_txt.width - plusLabelMargin : mCost_txt.x;
			mATK_txt.x = mATKPlus_txt.visible
				? mATKPlus_txt.x - mATKPlus_txt.width - plusLabelMargin : mCost_txt.x;
		}

	}
}
