/*
 * A text field for a user's comment in a cell, fetched from the TTF cache by key. When the cache
 * is empty it first builds a dark-brown, left-aligned gothic format at size 28, then sizes the
 * field to maxWidth by maxHeight.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CellUserCommentText : CachedText
	{
		public CellUserCommentText(float maxWidth, float maxHeight)
		{
			mKey = TTFCacheKey.CELL_USER_COMMENT;

			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 28,
					TextFieldAlign.LEFT, true, 1.2f);
			}
			
			AddText(format);
			m_txt.width = maxWidth;
			m_txt.height = maxHeight;
		}
	

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
