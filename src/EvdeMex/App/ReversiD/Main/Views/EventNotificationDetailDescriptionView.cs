/*
 * Builds the explanatory text block of the event notification screen from shadowed text lines. Two
 * fixed lines sit at y 0 and 50. Update replaces a third line at y 100 that shows the remaining
 * registration capacity.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;

using View = pumpkin.display.MovieClip;
using I = pumpkin.display.DisplayObject;
using O = pumpkin.display.DisplayObjectContainer;
using F = pumpkin.text.TextField;


using Const = EvdeMex.App.ReversiD.Common.Views.ReversidText;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EventNotificationDetailDescriptionView : AppDisplayObjectContainer
    {
        private View mText;

        public EventNotificationDetailDescriptionView() : base()
        {
            AddChildren();
        }

        /// <summary>
        /// The previous capacity line is detached first, so repeated updates show only one line.
        /// </summary>
        public void Update(int capacity)
        {
            if (mText != null)
            {
                mAsset_mc.removeChild(mText);
                mText = null;
            }

            mText = CreateText(string.Format("(還可以登錄{0}個棋子)", capacity), 100);
        }

        private void AddChildren()
        {
            AddAsset();

            // Only the capacity line is kept in a field. These two fixed lines stay until the view
            // is destroyed.
            CreateText("透過登錄通知、在可獲得這名", 0);
            CreateText("角色時將會收到提醒。", 50);
        }

        private View CreateText(string txt, float offsetY)
        {
            View shadowText = CreateShadedText(txt);
            mAsset_mc.addChild(shadowText);
            shadowText.y = offsetY;
            return shadowText;
        }

        /// <summary>
        /// Builds two fields with the same text. The black copy is offset 5 pixels down and moved
        /// to index 0, so it is drawn beneath the coloured copy as a drop shadow.
        /// </summary>
        private View CreateShadedText(string text)
        {
            View shadowText = new View();

            TextFormat normalFormat = Const.CreateFormat(Const.FONT_MINCYO, Const.COLOR_BROWN_LIGHT, 36, TextFieldAlign.CENTER, false, 1.2f);
            TextFormat shadowFormat = Const.CreateFormat(Const.FONT_MINCYO, Const.BLACK, 36, TextFieldAlign.CENTER, false, 1.2f);

            F normalText = Const.CreateField(normalFormat);
            normalText.text = text;
            shadowText.addChild(normalText);

            F shadowText2 = Const.CreateField(shadowFormat);
            shadowText2.text = text;
            shadowText.addChild(shadowText2);
            shadowText2.y = 5;

            shadowText.setChildIndex(shadowText2, 0);

            return shadowText;
        }
    }
}
