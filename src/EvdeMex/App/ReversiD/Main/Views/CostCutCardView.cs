/*
 * Shows one card's cost change as a row: a shrunken card thumbnail with a signed cost label, and
 * the card's name in a text field beside it. The constructor builds the SWF asset, the label and
 * the text field once. Each Update call makes a fresh thumbnail and hands it to the label, which
 * takes over removing the previous one. Destroy tears down both children and returns the text
 * field to TTFCache.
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
	public class CostCutCardView : AppDisplayObjectContainer
	{
		private IconCostCutLabel mCostCutLabel_mc;
		private UnityTTFBitmapTextField mCardName_txt;

		public CostCutCardView()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveIconCostCutLabel();
			RemoveCardName();
			base.Destroy();
		}

		public void Update(ImmutableCardModel card, int costCut)
		{
			// A new thumbnail is built on every call. IconLabel.Update removes the previous icon
			// before adding this one, so repeated calls don't stack thumbnails.
			var thumbnail = CardThumbnail.Create(null, false, false);
			thumbnail.Update(card, CardSort.GETTIME, 0);
			thumbnail.StatusLabelHidden = true;
			Scale(thumbnail, 0.3f);

			mCostCutLabel_mc.Update(thumbnail, costCut);
			// IconCostCutLabel.Update sets the icon's y to 3, and this runs after it, so the
			// thumbnail ends at y 0.
			thumbnail.y = 0;
			mCardName_txt.text = card.Name_JP;
		}

		private void AddChildren()
		{
			// The asset must be added first, because the label's width and the name field's width
			// are both read from this container's size.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "CostCutCardView"));
			AddIconCostCutLabel();
			AddCardName();
		}

		private void AddIconCostCutLabel()
		{
			mCostCutLabel_mc = new IconCostCutLabel(width - 25);
			mAsset_mc.addChild(mCostCutLabel_mc);
			mCostCutLabel_mc.x = 15;
			mCostCutLabel_mc.y = 7;
		}

		private void RemoveIconCostCutLabel()
		{
			if (mCostCutLabel_mc != null)
			{
				mCostCutLabel_mc.Destroy();
				mAsset_mc.removeChild(mCostCutLabel_mc);
				mCostCutLabel_mc = null;
			}
		}

		private void AddCardName()
		{
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, IconLabel.DEFAULT_COLOR, 32, TextFieldAlign.LEFT, false, 1.2f);
			mCardName_txt = TTFCache.Get(TTFCacheKey.COMMON, format);
			mCardName_txt.width = width;
			mCardName_txt.x = 80;
			mCardName_txt.y = 15;
			mAsset_mc.addChild(mCardName_txt);
		}

		private void RemoveCardName()
		{
			if (mCardName_txt != null)
			{
				// The field came from TTFCache in AddCardName, so it is handed back there rather
				// than destroyed.
				TTFCache.Cache(mCardName_txt);
				mCardName_txt = null;
			}
		}

	}
}
