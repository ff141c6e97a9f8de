/*
 * Base for text views whose field comes from TTFCache under a per-class key. Subclasses set mKey,
 * check Empty to decide whether to build a TextFormat, then call AddText. Destroy gives the field
 * back to the cache.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
	public abstract class CachedText : AppDisplayObjectContainer
	{
		protected TTFCacheKey mKey;

		protected pumpkin.swf.UnityTTFBitmapTextField m_txt;

		public override void Destroy()
		{
			// The field goes back to the cache before the reference is cleared, so later Text or
			// mouseEnabled calls see null and do nothing.
			TTFCache.Cache(m_txt);
			m_txt = null;
			base.Destroy();
		}

		public string Text
		{
			get { return m_txt == null ? string.Empty : m_txt.text; }
			set
			{
				if (m_txt == null)
				{
					return;
				}
				// Unchanged text is skipped, and a null value is stored as an empty string.
				if (m_txt.text == value)
				{
					return;
				}

				if (value == null)
				{
					m_txt.text = string.Empty;
				}
				else
				{
					m_txt.text = value;
				}
			}
		}

		public bool Empty
		{
			get
			{
				return TTFCache.Empty(mKey);
			}
		}

		public bool mouseEnabled
		{
			get { return m_txt == null ? false : m_txt.mouseEnabled; }
			set
			{
				if (m_txt != null)
				{
					m_txt.mouseEnabled = value;
				}
			}
		}

		protected void AddText(TextFormat format = null)
		{
			m_txt = TTFCache.Get(mKey, format);
			addChild(m_txt);
		}
	}
}
