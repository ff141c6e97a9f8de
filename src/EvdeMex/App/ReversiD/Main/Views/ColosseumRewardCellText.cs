/*
 * Text for a colosseum reward cell, drawn from the TTF cache. An empty cache gets a fresh
 * left-aligned Mincyo format at size 36, and the field is sized to maxWidth by twice maxHeight.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ColosseumRewardCellText : CachedText
	{
		public ColosseumRewardCellText(float maxWidth, float maxHeight)
		{
			mKey = TTFCacheKey.COLOSSEUM_REWARD_CELL;
			
			TextFormat format = null;
			if (Empty)
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 36,
					TextFieldAlign.LEFT, false, 1.2f);
				
			}
			
			AddText(format);
			m_txt.width = maxWidth;
			m_txt.height = maxHeight * 2;
		}
	}
}
