/*
 * Shows the user's inquiry ID and transfer password in large type, plus two footnotes and the
 * password's expiry time. It uses a prebuilt view that has its own close button. Every text field
 * is placed at fixed body coordinates, so AlignAssets only positions the title line. The expiry
 * arrives as a Unix time value and DateTimeUtils turns it into text.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using System;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class DisplayPasscodeAlert : AbstractAlert
    {
        /// <summary>
        /// expire is the password's expiry as a Unix time value, passed straight to
        /// DateTimeUtils.Format24LongFromUnixTime in AddNotes.
        /// </summary>
        public DisplayPasscodeAlert(string userId, string passcode, double expire, Action<IAlert, int> callback)
            : base(callback)
        {
            InitBody(userId, passcode, expire);
            Layout();
        }

        protected override MovieClip CreateBody()
        {
            MovieClip alertView_mc = Linkage("DisplayPasscodeAlertView");
            return alertView_mc.getChildByName<MovieClip>("body_mc");
        }

        /// <summary>
        /// Everything below the title is placed at fixed y values in AddUserIdAndPasscode and
        /// AddNotes, so only the title line needs aligning here.
        /// </summary>
        protected override void AlignAssets()
        {
            AlignTitleLine();
        }

        private void InitBody(string userId, string passcode, double expire)
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DISPLAY_PASSCODE), 50);
            AddUserIdAndPasscode(userId, passcode);
            AddNotes(expire);
            AddButtons();
        }

        private void AddUserIdAndPasscode(string userId, string passcode)
        {
            // Labels use a 36-size gothic format and the two values a centred 80-size mincho
            // format, so the ID and password stand out under their labels.
            TextFormat labelFormat = ReversidText.CreateFormat(
                ReversidText.FONT_GOTHIC,
                ReversidText.COLOR_BROWN_DARK,
                36,
                TextFieldAlign.CENTER,
                false,
                1.2f);
            TextFormat targetFormat = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO,
                ReversidText.COLOR_BROWN_DARK,
                80,
                TextFieldAlign.CENTER);

            // Label and value pairs alternate down the body at y 300, 365, 463 and 530; each field
            // spans the inner width and is centred within it.
            var label1_txt = ReversidText.CreateField(labelFormat);
            label1_txt.width = InnerWidth;
            label1_txt.x = InnerLeft;
            label1_txt.y = 300;
            label1_txt.text = "お問い合わせID";
            mBody_mc.addChild(label1_txt);
            var userId_txt = ReversidText.CreateField(targetFormat);
            userId_txt.width = InnerWidth;
            userId_txt.x = InnerLeft;
            userId_txt.y = 365;
            userId_txt.text = userId;
            mBody_mc.addChild(userId_txt);

            var label2_txt = ReversidText.CreateField(labelFormat);
            label2_txt.width = InnerWidth;
            label2_txt.x = InnerLeft;
            label2_txt.y = 463;
            label2_txt.text = "引継ぎパスワード";
            mBody_mc.addChild(label2_txt);
            var passcode_txt = ReversidText.CreateField(targetFormat);
            passcode_txt.width = InnerWidth;
            passcode_txt.x = InnerLeft;
            passcode_txt.y = 530;
            passcode_txt.text = passcode;
            mBody_mc.addChild(passcode_txt);
        }

        private void AddNotes(double expire)
        {
            TextFormat textFormat = ReversidText.CreateFormat(
                ReversidText.FONT_GOTHIC,
                ReversidText.COLOR_BROWN_DARK,
                36,
                TextFieldAlign.LEFT,
                true,
                1.4f);

            // Each note is a separate asterisk field at InnerLeft beside a text field shifted
            // right by 40 and narrowed by 40, so wrapped lines stay clear of the mark.
            var asterisk_txt = ReversidText.CreateField(textFormat);
            asterisk_txt.width = InnerWidth;
            asterisk_txt.x = InnerLeft;
            asterisk_txt.y = 680;
            asterisk_txt.text = "※";
            mBody_mc.addChild(asterisk_txt);

            var note1_txt = ReversidText.CreateField(textFormat);
            note1_txt.width = InnerWidth - 40;
            // The first note is given 500 of height because its long text wraps over many lines;
            // the second note starts lower, at y 1045.
            note1_txt.height = 500;
            note1_txt.x = InnerLeft + 40;
            note1_txt.y = 680;
            note1_txt.text = "引継ぎパスワードはゲームデータを引継ぐための大切な情報です。メモやスクリーンショット等で必ずお控えください。また第三者へ教えたり、公開などをすると、ゲームデータの引継ぎができなくなります。絶対に開示しないようご注意ください。";
            mBody_mc.addChild(note1_txt);

            // The second asterisk and note are created from a cloned copy of the format rather
            // than the one used above.
            textFormat = textFormat.clone();

            asterisk_txt = ReversidText.CreateField(textFormat);
            asterisk_txt.width = InnerWidth;
            asterisk_txt.x = InnerLeft;
            asterisk_txt.y = 1045;
            asterisk_txt.text = "※";
            mBody_mc.addChild(asterisk_txt);

            var note2_txt = ReversidText.CreateField(textFormat);
            note2_txt.width = InnerWidth - 40;
            note2_txt.height = 150;
            note2_txt.x = InnerLeft + 40;
            note2_txt.y = 1045;
            note2_txt.text = "この引継ぎパスワードの有効期限は";

            // The expiry text is appended on its own line after the fixed sentence.
            string expireDateTime = DateTimeUtils.Format24LongFromUnixTime(expire);
            note2_txt.text += "\n" + expireDateTime + " です。";

            mBody_mc.addChild(note2_txt);
        }

        private void AddButtons()
        {
            // The close button reuses the close_btn clip already in the view rather than a
            // generated one.
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false);
        }
    }
}
