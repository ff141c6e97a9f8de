/*
 * Shows an alert's body text in a fixed centred gothic format under the ALERT_MESSAGE cache key,
 * set through HtmlUtils rather than as plain text. Callers can read back the laid-out height and
 * line count to size the alert, and swap the text colour.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AlertMessage : CachedText
    {
        private static readonly Color DEFAULT_COLOR = ReversidText.COLOR_BROWN_DARK;
        private static readonly TextFormat TEXT_FORMAT = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, DEFAULT_COLOR, 42, TextFieldAlign.CENTER, true, 1.4f);
        /// <summary>
        /// The field box is sized as font size times the format's line multiplier times 50, leaving
        /// room for roughly fifty lines; the real used height comes from TextHeight.
        /// </summary>
        private static readonly float TEXT_HEIGHT = TEXT_FORMAT.size * TEXT_FORMAT.swfTTFLineMultiplier * 50;

        public AlertMessage(float maxWidth, string message)
        {
            mKey = TTFCacheKey.ALERT_MESSAGE;
            AddText(TEXT_FORMAT);
            m_txt.width = maxWidth;
            m_txt.height = TEXT_HEIGHT;
            Text = message;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public float TextHeight
        {
            // Measures the rendered text container, not the field box set from TEXT_HEIGHT.
            get { return m_txt.getTextContainer().height; }
        }

        public float NumOfLines
        {
            get { return m_txt.numLines; }
        }

        public void SetColor(Color newColor)
        {
            // Changes the colour on the field's current text format object.
            m_txt.textFormat.color = newColor;
        }

        public void SetDefaultColor()
        {
            m_txt.textFormat.color = DEFAULT_COLOR;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected string Text
        {
            get { return base.Text; }
            set
            {
                // Routes text through HtmlUtils with the arguments 0 and "...", unlike AlertTitle,
                // which assigns base.Text directly.
                HtmlUtils.SetHtmlText(m_txt, value, 0, "...");
            }
        }
    }
}
