/*
 * A class name text field taken from the TTF cache under its key. A left-aligned Mincyo format at
 * size 40 is built only when that key's cache is empty, then the width is set.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ClassNameText : CachedText
	{
		public ClassNameText(float maxWidth)
		{
			mKey = TTFCacheKey.CLASS_NAME;

			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 40,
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
