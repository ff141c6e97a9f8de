/*
 * Shows one line of text supplied by a subclass and, when the subclass reports more than one
 * message, swaps it every three seconds with a slide-and-fade transition. Subclasses supply the
 * text through GetCurrentMessage and decide whether rotation happens through ExistMultiMessages.
 * The base class owns the cached text field, its resting position and color, and the repeating
 * timer. AddChildren must run before anything is shown, because every text setter returns early
 * while the field is null. Destroy stops the timer and hands the field back to TTFCache.
 */
using EvdeMex.App.ReversiD.Caches;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using pumpkin.text;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractRotationMessageView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Default width limit for the text field, used when the constructor is given no other
        /// value.
        /// </summary>
        public const float MAX_MESSAGE_WIDTH = 966f;
        protected UnityTTFBitmapTextField mMessage_txt;
        /// <summary>
        /// Color applied by SetMessageColor on every text change; Update resets it to
        /// mMessageDefaultColor.
        /// </summary>
        protected UnityEngine.Color mCurrentMessageColor;
        /// <summary>
        /// Reset to 0 by StartAutoRotation and Update; this class never advances it, so stepping
        /// through messages is left to the subclass.
        /// </summary>
        protected int mCurrentMessageIndex;
        protected UnityEngine.Color mMessageDefaultColor = ColorUtils.HexToColor(0xFFFFDC);
        protected float mMaxMessageWidth;
        /// <summary>
        /// Resting position of the text; plain sets and animations both return the field to these
        /// coordinates.
        /// </summary>
        protected float mMessageX = 30f;
        protected float mMessageY;
        /// <summary>
        /// Created on the first StartAutoRotation and reused afterwards.
        /// </summary>
        private TimmingSync mAutoRotationMessageTask;

        public AbstractRotationMessageView(MovieClip asset = null, float maxMessageWidth = MAX_MESSAGE_WIDTH) : base(asset) {
            mMaxMessageWidth = maxMessageWidth;
        }

        /// <summary>
        /// When true, text goes through HtmlUtils.SetHtmlText instead of plain assignment.
        /// </summary>
        public bool UseHtmlText {
            get;
            set;
        }

        // 表示文字を取得
        protected abstract string GetCurrentMessage();
        // 流れているテキストの数が2以上である
        protected abstract bool ExistMultiMessages();

        public override void Destroy() {
            // The timer is stopped first so no further rotation tick runs once the field has gone
            // back to the cache.
            StopRotationMessage();
            RemoveMessage();
            base.Destroy();
        }

        public void SetMessagePosition(float x, float y) {
            mMessageX = x;
            mMessageY = y;
            // Requires AddChildren to have created the field; the stored values are used again by
            // later resets and animations.
            mMessage_txt.x = x;
            mMessage_txt.y = y;
        }

        // 先頭からループする
        public void StartAutoRotation() {
            // With only one message there is nothing to rotate, so the text is not set and the
            // timer is not started.
            if (ExistMultiMessages()) {
                mCurrentMessageIndex = 0;
                // The first message appears at once without animation, and the timer then takes
                // over at three-second intervals.
                RotateMessage(false);
                StartTimmingSync();
            }
        }

        public void AnimateNextMessage() {
            if (ExistMultiMessages()) {
                RotateMessage(true);
            }
        }

        protected virtual void AddChildren() {
            AddMessage();
        }

        /// <summary>
        /// Resets index and color to their defaults and shows the current message without
        /// animation; the timer is neither started nor stopped.
        /// </summary>
        protected void Update() {
            mCurrentMessageIndex = 0;
            mCurrentMessageColor = mMessageDefaultColor;
            SetMessage(GetCurrentMessage());
        }

        private void SetMessageColor() {
            if (mMessage_txt == null) {
                return;
            }
            // The format is read, changed and assigned back as a whole so the field picks up the
            // new color.
            var format = mMessage_txt.textFormat;
            format.color = mCurrentMessageColor;
            mMessage_txt.textFormat = format;
        }

        private void AddMessage() {
            // Repeated AddChildren calls reuse the existing field instead of creating a second
            // one.
            if (mMessage_txt != null) {
                return;
            }
            var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, /* 0xFFFFDC */ mMessageDefaultColor, 30, TextFieldAlign.LEFT, false);
            // The field is borrowed from TTFCache under this key and returned there by
            // RemoveMessage.
            mMessage_txt = TTFCache.Get(TTFCacheKey.BASIC_BANNER_CELL_MESSAGE, format);
            mMessage_txt.width = mMaxMessageWidth;
            mMessage_txt.x = mMessageX;
            mMessage_txt.y = mMessageY;
            mAsset_mc.addChild(mMessage_txt);
        }

        private void RemoveMessage() {
            if (mMessage_txt == null) {
                return;
            }
            RemoveTweens(mMessage_txt);
            // Alpha is restored before caching because an interrupted fade may have left it below
            // 1.
            mMessage_txt.alpha = 1.0f;
            TTFCache.Cache(mMessage_txt);
            mMessage_txt = null;
        }

        private void SetMessage(string newMessage, bool animating = false) {
            if (mMessage_txt == null) {
                return;
            }
            // Running tweens are cleared first so an earlier transition cannot overwrite this
            // change when it completes.
            RemoveTweens(mMessage_txt);
            // Animation runs only when the text actually changes; identical text is set directly
            // and alpha and x snap back to rest.
            if (animating && newMessage != mMessage_txt.text) {
                AnimateMessage(newMessage);
            } else {
                mMessage_txt.alpha = 1.0f;
                mMessage_txt.x = mMessageX;
                SetMessageText(newMessage);
            }
        }

        private void AnimateMessage(string newMessage) {
            // Fades out over 0.1 s while sliding 60 px right over 0.3 s; when the slide ends the
            // text jumps to x = -5, is replaced, and fades and slides back in. With mMessageX at
            // 30 it moves 30 → 90, then -5 → 30.
            FadeOut(mMessage_txt, 0.1f, 0f, false, "linear");
            MoveTo(mMessage_txt, mMessageX + 60, mMessage_txt.y, 0.3f, 0f, false, "easeOutExpo").OnComplete(() => {
                mMessage_txt.x = -5;
                SetMessageText(newMessage);
                FadeIn(mMessage_txt, 0.1f, 0f, false, "linear");
                MoveTo(mMessage_txt, mMessageX, mMessage_txt.y, 0.3f, 0f, false, "easeOutExpo");
            });
        }

        private void SetMessageText(string text) {
            // Color is applied before the text so the new string appears in mCurrentMessageColor.
            SetMessageColor();
            if (UseHtmlText) {
                HtmlUtils.SetHtmlText(mMessage_txt, text);
            } else {
                mMessage_txt.text = text;
            }
        }

        private void RotateMessage(bool animating) {
            SetMessage(GetCurrentMessage(), animating);
        }

        private void StartTimmingSync(){
            if (mAutoRotationMessageTask == null){
                mAutoRotationMessageTask = new TimmingSync();
            }
            // Each tick calls RotateMessage(true), and GetCurrentMessage decides which text comes
            // next.
            mAutoRotationMessageTask.Start(3.0f, () => {
                RotateMessage(true);
            });
        }

        private void StopRotationMessage(){
            if (mAutoRotationMessageTask != null){
                // The task object is kept, so a later StartAutoRotation restarts the same
                // instance.
                mAutoRotationMessageTask.Stop();
            }
        }
    }
}
