/*
 * Sets up a centred text field for alert button captions, in the given colour and size, stored
 * under the ALERT_BUTTON text cache key.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AlertButtonLabel : CachedText
    {
        public AlertButtonLabel(float maxWidth, Color color, int fontSize)
        {
            // The cache key is set before AddText so that the text is stored under the
            // alert-button key.
            mKey = TTFCacheKey.ALERT_BUTTON;

            TextFormat format = new TextFormat();
            format.align = TextFieldAlign.CENTER;
            format.font = ReversidText.FONT_MINCYO;
            format.color = color;
            format.size = fontSize;

            AddText(format);
            m_txt.textFormat = format;
            m_txt.width = maxWidth;
            // The height is fixed at 1000 whatever the font size; only the width follows the
            // caller.
            m_txt.height = 1000f;
        }
    }
}
