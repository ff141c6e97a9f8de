/*
 * A character name text field taken from the TTF cache, with a light-brown Mincyo format built
 * only when the cache is empty.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CharacterNameText : CachedText
	{
		public CharacterNameText(float maxWidth, int fontSize = 44)
		{
			mKey = TTFCacheKey.CHARACTER_NAME;

			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT2, 44,
					TextFieldAlign.LEFT, false, 1.2f);
				
				
			}
			
			
			AddText(format);
			m_txt.width = maxWidth;
			// The new format is always built at size 44, so the requested fontSize is applied here
			// on the fetched field's format, whether or not the field came from the cache.
			m_txt.textFormat.size = fontSize;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
