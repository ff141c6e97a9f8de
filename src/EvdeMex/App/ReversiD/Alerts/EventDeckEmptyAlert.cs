/*
 * Shows a deck rule message that is always highlighted, followed by a fixed note and a single
 * positive button for editing the dedicated deck. It uses DeckRuleAlert's layout and title but has
 * no ordinary-rule case. Destroy returns the cached note field and resets the message colour.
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
    public class EventDeckEmptyAlert : AbstractAlert
    {
        private string mMessage;
        private UnityTTFBitmapTextField mNote_txt;

        public EventDeckEmptyAlert(string deckReguration, Action<IAlert, int> callback)
            : base(callback)
        {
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

            AddMessage(mMessage);

            // Unlike DeckRuleAlert, the highlight colour is applied unconditionally.
            mMessage_mc.SetColor(ColorUtils.HexToColor(0xEB6100));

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
            // Borrowed from TTFCache; Destroy hands it back with TTFCache.Cache.
            mNote_txt = TTFCache.Get(TTFCacheKey.COMMON, noteFormat);
            mNote_txt.x = InnerLeft;
            mNote_txt.width = InnerWidth;
            mNote_txt.text = "請遵循上列規則組建編組。";
            mFooter_mc.addChild(mNote_txt);
        }

        private void AddButtons()
        {
            // The only button reports POSITIVE_INDEX; it is centred and placed at y 142, below the
            // note.
            AlertButton eventDeckButton = AddAlertButton(POSITIVE_INDEX, "專用編組編輯", AlertButtonStyle.DARK_BROWN_1);
            eventDeckButton.x = (mBody_mc.width - eventDeckButton.width) * 0.5f;
            eventDeckButton.y = 142.0f;
            eventDeckButton.Button.Update(6.0f);
        }
    }
}
