/*
 * A right-aligned text field for a cell's last play time, fetched from the TTF cache under its
 * key. A light-brown Mincyo format at size 28 is created only if that key's cache is empty, and
 * Destroy hands the field back through the base class.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CellLastPlayTimeText : CachedText
	{
		public CellLastPlayTimeText(float maxWidth)
		{
			mKey = TTFCacheKey.CELL_LAST_PLAY_TIME;

		
			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_LIGHT, 28,
					TextFieldAlign.RIGHT, false, 1.2f);
				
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
