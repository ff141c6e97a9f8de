/*
 * Shows a gift's title, its reward and its dates, and picks the content by whether the gift has
 * been opened. An opened gift shows its open date and a single close button. An unopened gift
 * shows its receive date and expiry, with receive and close buttons. AlignAssets stacks the
 * reward, the date text and the second line under the title line, then aligns the footer to that
 * line.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using System;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class GiftAlert : AbstractAlert
    {
        private IGift mGift;

        private RewardCell mReward_mc;
        private UnityTTFBitmapTextField mTime_txt;

        public GiftAlert (IGift gift, Action<IAlert, int> callback) : base(callback)
        {
            mGift = gift;
            InitBody();
            Layout();
        }

        protected override MovieClip CreateBody()
        {
            MovieClip alertView_mc = Linkage("AlertView");
            return alertView_mc.getChildByName<MovieClip>("body_mc");
        }

        protected override void AlignAssets()
        {
            AlignTitleLine();

            // Without a first line the reward falls back to y 300; otherwise it sits 63 below that
            // line, so a line at 200 puts it at 263.
            mReward_mc.y = (mHLine_1_mc != null) ? mHLine_1_mc.y + 63.0f : 300.0f;
            mTime_txt.y = mReward_mc.y + mReward_mc.CellHeight;
            // The date text's real height is read from its text container, not the field, whose
            // height is set very large in CreateTextField. The second line goes 60 below that
            // height.
            mHLine_2_mc.y = mTime_txt.y + mTime_txt.getTextContainer().height + 60.0f;

            AlignFooter(mHLine_2_mc);
        }

        private void InitBody()
        {
            InitLines();
            AddTitle(mGift.Title, 48);

            mReward_mc = new RewardCell();
            mReward_mc.Update(mGift.Reward, 42, 430);
            mBody_mc.addChild(mReward_mc);
            mReward_mc.x = 145.0f;

            string description = String.Empty;
            // IsOpen decides both the date text here and the button set below, so the two always
            // match.
            if (mGift.IsOpen())
            {
                string openDateTime = DateTimeUtils.Format24LongFromUnixTime(mGift.OpenTime);
                description = "領取日期: " + openDateTime;
            }
            else
            {
                string receiveDateTime = DateTimeUtils.Format24LongFromUnixTime(mGift.ReceiveTime);
                // 配布時間を返信時間から計算するようになったので、このままだと実際の時間よりも1000ms期限がずれてしまう。
                // Expire系は3桁切り捨てて表示するように変更
                string expireDateTime = DateTimeUtils.Format24LongFromUnixTime(mGift.ExpireTime - 1000);
                // Two lines, receive date then expiry, both produced by the same Unix time
                // formatter.
                description = String.Format("配布日期: {0}\n領取期限: {1}", receiveDateTime, expireDateTime);
            }

            mTime_txt = CreateTextField(description);
            mBody_mc.addChild(mTime_txt);
            mTime_txt.width = InnerWidth;
            mTime_txt.x = InnerLeft;

            if (mGift.IsOpen())
            {
                AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
            }
            else
            {
                string positiveLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE);
                string negativeLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
                // Unopened gifts get the receive label as the positive choice and close as the
                // negative one.
                Add2ColumnButtons(positiveLabel, negativeLabel);
            }
        }

        private static UnityTTFBitmapTextField CreateTextField(string text)
        {
            TextFormat highFormat = ReversidText.CreateFormat(
                ReversidText.FONT_GOTHIC,
                ReversidText.COLOR_BROWN_DARK,
                34,
                TextFieldAlign.CENTER,
                true,
                1.5f
                );

            UnityTTFBitmapTextField field = ReversidText.CreateField(highFormat);
            field.text = text;

            // テキストがスプライトテクスチャを跨って表示されないように
            field.height = highFormat.size * highFormat.swfTTFLineMultiplier * 50;
            return field;
        }
    }
}
