/*
 * A cell's description text field, taken from the shared TTF cache under its own key. A
 * left-aligned gothic format at size 32 is built only when that cache slot is empty.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CellDescriptionText : CachedText
	{
		public CellDescriptionText(float maxWidth, float maxHeight)
		{
			mKey = TTFCacheKey.CELL_DESCRIPTION;

			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_LIGHT, 32,
					TextFieldAlign.LEFT, true, 1.2f);
			}
			AddText(format);
			m_txt.width = maxWidth;
			m_txt.height = maxHeight * 3;
		}
	}
}
