/*
 * XP text for a cell, taken from the TTF cache. A lime gothic format at size 32 is built only when
 * the cache is empty, and the field is made three times maxHeight tall.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CellXpText : CachedText
	{
		public CellXpText(float maxWidth, float maxHeight)
		{
			mKey = TTFCacheKey.CELL_XP;
			

			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_LIME, 32,
					TextFieldAlign.LEFT, true, 1.2f);
				
				
			}
			
			
			AddText(format);
			m_txt.width = maxWidth;
			m_txt.height = maxHeight * 3;
		}
	}
}
