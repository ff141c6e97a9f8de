/*
 * Shows an alert title in a centred Mincho format under the ALERT_TITLE cache key, with the font
 * size always taken from the caller.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AlertTitle : CachedText
    {
        public AlertTitle(float maxWidth, string title, int size)
        {
            TextFormat format = null;
            mKey = TTFCacheKey.ALERT_TITLE;
            // A format is built only when Empty is true; otherwise AddText receives null.
            if (Empty)
            {
                format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO,
                    ReversidText.COLOR_BROWN_DARK, size, TextFieldAlign.CENTER, true, 1.2f);
            }

            AddText(format);
            // The size is set on the field's format after AddText in both cases, so the size
            // argument always takes effect.
            m_txt.textFormat.size = size;
            m_txt.width = maxWidth;
            m_txt.height = 1000f;
            Text = title;
        }

        /// <summary>
        /// Passes straight to the base text, without the HtmlUtils handling that AlertMessage uses.
        /// </summary>
        protected string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
    }
}
