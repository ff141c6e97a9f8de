/*
 * A cell name text field drawn from the TTF cache. When the cache is empty it builds a
 * left-aligned Mincyo format in the given font size, 36 by default, before fetching the field and
 * setting its width.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CellNameText : CachedText
	{
		public CellNameText(float maxWidth, int fontSize = 36)
		{
			mKey = TTFCacheKey.CELL_NAME;

			TextFormat format = null;
			if (Empty)
			{
				// fontSize is used only in this format, which is built only when the cache slot is
				// empty.
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, fontSize,
					TextFieldAlign.LEFT, false, 1.2f);
				
			}
			AddText(format);
			m_txt.width = maxWidth;
		}


		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
