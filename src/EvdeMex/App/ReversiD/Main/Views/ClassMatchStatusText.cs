/*
 * Right-aligned italic number text for a class match status, fetched from the TTF cache under its
 * key.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ClassMatchStatusText : CachedText
	{
		public ClassMatchStatusText(float maxWidth, Color color)
		{
			mKey = TTFCacheKey.CLASS_MATCH_STATUS;


			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_NUMBER_ITALIC, color, 50,
					TextFieldAlign.RIGHT, false, 1.2f);
				
			}
			AddText(format);
			// The color is set again after fetching, because the format that carries it is built
			// only when the cache is empty. A field taken from the cache still gets this
			// instance's color.
			m_txt.textFormat.color = color;
			m_txt.width = maxWidth;
		}


		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
