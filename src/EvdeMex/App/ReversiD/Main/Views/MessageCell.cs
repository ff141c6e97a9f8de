/*
 * Shows one received message: a title and received date with drop shadows, a body text line and a
 * type marker, with a button that spans the whole cell. Update fills these from an
 * ImmutableMessageModel and keeps that model in Message. A static constructor measures a throwaway
 * cell to set CELL_RECT. Subclasses can swap the asset through CreateAsset and extend AddChildren.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class MessageCell : AbstractCell
    {
        // サイズ
        public static readonly Rect CELL_RECT;
        public static readonly Color TITLE_COLOR = ColorUtils.HexToColor(0xF7E9BA);
        public static readonly Color DATE_COLOR = ColorUtils.HexToColor(0xCECABD);
        private UIButton mButton;
        private DropshadowTextView mTitle_mc;
        private DropshadowTextView mDate_mc;
        private UnityTTFBitmapTextField mText_txt;
        private MovieClip mType_mc;
        /// <summary>
        /// Runs once, before the class is first used. It builds a cell with no callback, copies
        /// that cell's laid-out width and height into CELL_RECT, and then destroys it, so CELL_RECT
        /// matches the size after AddChildren and Layout.
        /// </summary>
        static MessageCell()
        {
            MessageCell cell = new MessageCell(null);
            CELL_RECT = new Rect(0, 0, cell.width, cell.height);
            cell.Destroy();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MessageCell(Action<ITableCell> selecteCallback) : base(selecteCallback)
        {
            AddChildren();
            Layout();
        }

        /// <summary>
        /// 破壊メソッド
        /// </summary>
        public override void Destroy()
        {
            // Message is cleared before the parts it fed are destroyed.
            Message = null;

            mButton.Destroy();
            mButton = null;

            mTitle_mc.Destroy();
            mTitle_mc = null;

            mDate_mc.Destroy();
            mTitle_mc = null;
            base.Destroy();
        }

        /// <summary>
        /// 見た目を更新する
        /// </summary>
        /// <param name="message"></param>
        public virtual void Update(ImmutableMessageModel message)
        {
            // message must not be null, because its Title, ReceivedTime and Text are read without
            // checks.
            Message = message;
            mTitle_mc.Text = Message.Title;
            // ReceivedTime is treated as Unix time and formatted as a short 24-hour date.
            mDate_mc.Text = DateTimeUtils.Format24ShortFromUnixTime(Message.ReceivedTime, true);
            mText_txt.text = Message.Text;

            bool isEvnentInvitation = (message.MessageType == AppMessageType.INFO_INVITE);

            // Invitation messages show frame 2 of the type marker; every other type shows frame 1.
            mType_mc.gotoAndStop(isEvnentInvitation ? 2 : 1);
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public ImmutableMessageModel Message { get; private set; }


        // ========
        // 内部メソッド
        // ========
        protected virtual MovieClip CreateAsset()
        {
            // An override can supply a different asset, but it must still contain a type_mc part,
            // because AddChildren looks that part up.
            return LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "MessageCell");
        }

        protected virtual void AddChildren()
        {
            AddAsset(CreateAsset());
            AddTitle();
            AddDate();
            AddText();

            // Looked up after the texts are added; Update switches its frame by message type.
            mType_mc = mAsset_mc.AsMovieClip("type_mc");

            // タッチ領域を作り
            mButton = new UIButton(mAsset_mc, sender =>
            {
                // The button is made last and wraps the whole asset, so a tap anywhere on the cell
                // reaches SelectPositive.
                SelectPositive();
            });
        }

        private void AddTitle()
        {
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO
                , TITLE_COLOR, 36, TextFieldAlign.LEFT, false);
            mTitle_mc = new DropshadowTextView(format, 400, 50);
            mAsset_mc.addChild(mTitle_mc);
            mTitle_mc.x = 175;
            mTitle_mc.y = 28;
        }

        private void AddDate()
        {
            var format = ReversidText.CreateFormat(
                ReversidText.FONT_NUMBER,
                DATE_COLOR,
                36, TextFieldAlign.RIGHT,
                false
            );
            mDate_mc = new DropshadowTextView(format, 350, 50, 0, 3);
            mAsset_mc.addChild(mDate_mc);
            // The date is right-aligned in a 350-wide box that starts at x 580, so it ends near x
            // 930.
            mDate_mc.x = 580;
            mDate_mc.y = 25;
        }

        private void AddText()
        {
            var format = default(TextFormat);
            format = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO,
                ReversidText.COLOR_BROWN_LIGHT,
                36,
                TextFieldAlign.LEFT,
                false
            );
            mText_txt = ReversidText.CreateField(format);
            // The body line is 720 wide starting at x 175, so it ends at 895, and it sits below
            // the title at y 90.
            mText_txt.width = 720;
            mText_txt.height = 50;
            mText_txt.x = 175;
            mText_txt.y = 90;
            mAsset_mc.addChild(mText_txt);
        }
    }
}
