/*
 * Shows a deck rule message, optionally marked as a special rule. A special rule colours the
 * message, reveals a footer note and moves the close button down below that note. The note field
 * is borrowed from TTFCache and handed back in Destroy, which also resets the message colour set
 * here.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using System;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class DeckRuleAlert : AbstractAlert
    {
        private bool mIsSpecialRule;
        private string mMessage;
        private UnityTTFBitmapTextField mNote_txt;

        public DeckRuleAlert(bool isRule, string deckReguration, Action<IAlert, int> callback)
            : base(callback)
        {
            mIsSpecialRule = isRule;
            mMessage = deckReguration;
            InitBody();
            Layout();
        }

        public override void Destroy()
        {
            mMessage_mc.SetDefaultColor();
            TTFCache.Cache(mNote_txt);
            base.Destroy();
        }

        protected override MovieClip CreateBody()
        {
            MovieClip alertView_mc = Linkage("AlertView");
            return alertView_mc.getChildByName<MovieClip>("body_mc");
        }

        protected override void AlignAssets()
        {
            AlignTitleLine();

            // Stacks content under the title line and aligns the footer to the second line. With
            // the first line at y 200 and a 120-high message, the message sits at 265 and the
            // second line at 435.
            mMessage_mc.y = mHLine_1_mc.y + 65.0f;
            mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 50.0f;

            AlignFooter(mHLine_2_mc);
        }

        private void InitBody()
        {
            InitLines();
            // タイトル
            string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_RULE);
            AddTitle(title, 53);

            // AddMessage must run before the colour is set, since it is what fills mMessage_mc.
            AddMessage(mMessage);
            
            if (mIsSpecialRule)
            {
                mMessage_mc.SetColor(ColorUtils.HexToColor(0xEB6100));
            }
            
            // AddNote must run before AddButtons, which reads the note's visibility to place the
            // close button.
            AddNote();
            AddButtons();
        }

        private void AddNote()
        {
            TextFormat noteFormat = ReversidText.CreateFormat(
                ReversidText.FONT_GOTHIC,
                ReversidText.COLOR_BROWN_DARK,
                32,
                TextFieldAlign.LEFT,
                true,
                1.2f);
            mNote_txt = TTFCache.Get(TTFCacheKey.COMMON, noteFormat);
            mNote_txt.x = InnerLeft;
            mNote_txt.width = InnerWidth;
            mNote_txt.text = "請遵循上列規則組建編組。 ";
            mFooter_mc.addChild(mNote_txt);
            // The note is always created and added and is only hidden for ordinary rules, so
            // Destroy returns it to the cache in both cases.
            mNote_txt.visible = mIsSpecialRule;
        }

        private void AddButtons()
        {
            AlertButton closeButton = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE), AlertButtonStyle.LIGHT_BROWN_2);
            // Centres the button horizontally; an 800-wide body and a 300-wide button give x =
            // 250.
            closeButton.x = (mBody_mc.width - closeButton.width) * 0.5f;
            if (mNote_txt.visible)
            {
                // With the note shown, the button is pushed down to y 114 so it sits below the
                // note text.
                closeButton.y = 114.0f;
                closeButton.Button.Update(6.0f);
            }
        }
    }
}
