/*
 * Text input field inside an asset container. A click focuses the field, and gaining focus opens a
 * TouchScreenKeyboard. On every frame, while the field has focus, the keyboard's text is copied
 * through SetTextField; when the keyboard stops being active, the final text is applied and the
 * keyboard is closed. SetTextField removes disallowed characters with two regexes, writes the
 * result to the field, and raises InputTextChangeEvent only when that text differs from the last
 * one sent. Subclasses limit input by overriding SetTextField and Validate. After Destroy,
 * mDestroy makes the setters do nothing.
 */
using System;
using System.Text.RegularExpressions;

using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// テキスト入力用のテキストフィールド
    /// 入力制限をかけるにはSetTextFieldをオーバーライドで実装する
    /// </summary>
    public class InputTextView : AppDisplayObjectContainer
    {
        // ======================================================================================
        // コンスト

        private const string PATTERN_1 = @"[^\w/:; ()&@.?,!”[\]{}#%^*+=~！”＃＄％＆’（）＝～｜‘｛＋＊｝＜＞？＿－＾＠「；：」、。・\-]";
        /// <summary>
        /// PATTERN_1 removes every character outside its listed set of word characters and symbols.
        /// PATTERN_2 then removes yen signs and backslashes.
        /// </summary>
        private const string PATTERN_2 = @"[\¥￥\\]";


        // ======================================================================================
        // フィールド

        /// <summary>
        /// 使用する入力フォームキーボード
        /// </summary>
        protected UnityEngine.TouchScreenKeyboard mKeyboard;
        /// <summary>
        /// テキスト入力中かどうか
        /// </summary>
        protected bool mOpenedKeyboard;
        /// <summary>
        /// テキスト入力用テキストボックス
        /// </summary>
        protected UnityTTFBitmapTextField mInput_txt;
        /// <summary>
        /// 使用するキーボードタイプ
        /// </summary>
        protected UnityEngine.TouchScreenKeyboardType mKeyboardType;
        /// <summary>
        /// Set at the start of Destroy; SetTextField, SetKeyboardText, DispatchChangeEvent and the
        /// focus event in CloseKeyboard all check it.
        /// </summary>
        protected bool mDestroy;

        private int mFontSize;
        private int mMaxChars;
        private bool mMultiline;
        /// <summary>
        /// Starts as null, so the first SetTextField call fires the change event even for an empty
        /// string.
        /// </summary>
        private string mLastDispatchedText;
        /// <summary>
        /// Only SetUpButtonControl creates this; it stays null otherwise.
        /// </summary>
        private UIButton mButton;

        // ======================================================================================
        // イベントハンドラ

        /// <summary>
        /// テキスト入力フォームが変更された時に発行される
        /// </summary>
        public event EventHandler<InputTextChangeEventArg> InputTextChangeEvent = (sender, e) => { };

        /// <summary>
        /// テキスト入力フォームがフォーカスされた時に発行される
        /// </summary>
        public event EventHandler<InputTextFocusEventArg> InputTextFocusEvent = (sender, e) => { };


        // ======================================================================================
        // パブリックメソッド

        /// <param name="multiline">入力フォームを複数行にするか</param>
        public InputTextView(MovieClip asset, bool multiline, int fontSize = 68, int maxChars = 10)
            : base(asset)
        {
            // These fields are set before AddChildren because it reads them. Subclass constructors
            // run afterwards and can still change mKeyboardType, since the keyboard opens only on
            // focus.
            mMultiline = multiline;
            mFontSize = fontSize;
            mMaxChars = maxChars;
            mKeyboardType = UnityEngine.TouchScreenKeyboardType.Default;
            AddChildren();
            AddEvents();
            Layout();
        }

        public override void Destroy()
        {
            // Set first, so CloseKeyboard raises no focus-lost event and any later text updates
            // are ignored.
            mDestroy = true;

            mInput_txt.removeEventListener(FocusEvent.FOCUS_OUT, OnFocusOut);
            removeEventListener(CEvent.ENTER_FRAME, OnChangedInTouchDevice);
            // Clears focus when this field holds it, then CloseKeyboard deactivates the keyboard.
            if (stage != null && stage.focus == mInput_txt)
            {
                stage.focus = null;
            }
            // Deactivates and drops the keyboard so the per-frame handler has nothing left to
            // read.
            CloseKeyboard();

            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }

            // Base cleanup runs last, after the listeners, keyboard and button are released.
            base.Destroy();
        }

        /// <summary>
        /// 無効なテキストが入力されているかどうかを調べる
        /// バリデーションを行うかどうかは実装する
        /// </summary>
        public bool Valid
        {
            // Calls the virtual Validate, so each subclass's own rules decide the result.
            get { return Validate(); }
        }

        public void Disabled()
        {
            // Blocks only mouse input and dims the field; text can still be set through Text.
            mInput_txt.mouseEnabled = false;
            mInput_txt.mouseChildrenEnabled = false;
            mInput_txt.alpha = 0.5f;
        }

        /// <summary>
        /// 入力フォームに入力された文字を取得
        /// </summary>
        public string Text
        {
            get { return mInput_txt.text; }
            // Setting goes through SetTextField, so text set in code is filtered and raises change
            // events just like typed text.
            set { SetTextField(value); }
        }

        public UnityTTFBitmapTextField InputField
        {
            get { return mInput_txt; }
        }

        public void CloseKeyboard()
        {
            if (stage != null && stage.focus == mInput_txt)
            {
                stage.focus = null;
            }
            // The focus-lost event is sent only when a keyboard was actually open and the view is
            // not being destroyed.
            if (!mDestroy && mKeyboard != null)
            {
                InputTextFocusEvent(this, new InputTextFocusEventArg(false));
            }
            if (mKeyboard != null)
            {
                mKeyboard.active = false;
            }
            // Dropping the reference makes OnChangedInTouchDevice return early from the next
            // frame.
            mKeyboard = null;

        }

        public void SetUpButtonControl()
        {
            // Calling this a second time does nothing, so only one button is ever created.
            if (mButton != null)
            {
                return;
            }
            //コンテナ自身にクリックイベントが定義されているとボタン管理とコリジョンを発生させてしまい動かないので削除する
            this.removeEventListener(MouseEvent.CLICK, OnMouseClick);

            //ボタンでクリックコントロールを定義する
            
            //入力コンポーネントだけだとクリックしてもコンセプト背景の方にも判定があるのか
            //アンドロイド端末だとクリックしてもキーボードが表示されないことがあるのでフォーカスを明示する
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            // The rectangle takes the container's size at the time of the call.
            mc.width = width;
            mc.height = height;
            this.addChild(mc);
            // A click anywhere on the rectangle moves stage focus to the field, which opens the
            // keyboard through OnFocusIn.
            mButton = new UIButton(mc, (sender) =>
            {
                FocusInputText();
            }, null);
            // Every state color is clear, so the button can be clicked but is never seen.
            mButton.DefaultColor = UnityEngine.Color.clear;
            mButton.DisabledColor = UnityEngine.Color.clear;
            mButton.PressedColor = UnityEngine.Color.clear;
            mButton.Enabled = true;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        // ======================================================================================
        // 継承用メソッド

        /// <summary>
        /// 入力テキストが正しいか判定する
        /// デフォルト実装では何らかのテキストが入っているかどうかを調べます
        /// </summary>
        protected virtual bool Validate()
        {
            // True when at least one non-whitespace character exists; "  a " passes, "   " fails.
            return Regex.IsMatch(Text, @"\S");
        }

        /// <summary>
        /// テキストに制限等をかける際に必要
        /// </summary>
        /// <param name="newText"></param>
        protected virtual void SetTextField(string newText)
        {
            // Input arriving after Destroy is dropped before it reaches the field or the event.
            if (mDestroy)
            {
                return;
            }
            // Characters are removed, never replaced; a newline, for example, simply disappears.
            string validText = Regex.Replace(newText, PATTERN_1, string.Empty);
            validText = Regex.Replace(validText, PATTERN_2, string.Empty);

            // The field holds the filtered text, and that same text is used for the duplicate
            // check.
            mInput_txt.text = validText;
            DispatchChangeEvent(validText);
        }

        protected virtual void SetKeyboardText(string text)
        {
            // Does nothing while no keyboard is open.
            if (mDestroy || mKeyboard == null)
            {
                return;
            }
            mKeyboard.text = text;
        }

        protected void DispatchChangeEvent(string dispatchText)
        {
            if (mDestroy)
            {
                return;
            }
            // Stops repeat events when the per-frame copy brings in unchanged text.
            if (mLastDispatchedText != dispatchText)
            {
                mLastDispatchedText = dispatchText;
                // Validity and text are read from the field after it was set, so subclass rules
                // apply to the stored value.
                var e = new InputTextChangeEventArg(Valid, Text);
                InputTextChangeEvent(this, e);
            }
        }

        protected virtual void OnChangedInEditor(CEvent e)
        {
            // Runs the filter again on whatever the field currently shows.
            SetTextField(mInput_txt.text);
        }

        protected virtual void OnChangedInTouchDevice(CEvent e)
        {
            // Registered for ENTER_FRAME, so it runs every frame and returns at once when no
            // keyboard is open.
            if (mKeyboard == null)
            {
                return;
            }

            // Skips frames while another object has focus; without a stage, the check is skipped
            // and copying goes on.
            if (stage != null && stage.focus != mInput_txt)
            {
                return;
            }
            // An inactive keyboard means input has ended; the last text is applied and then the
            // keyboard is closed.
            bool isKeyboardDone = !mKeyboard.active;
            if (isKeyboardDone)
            {
                SetTextField(mKeyboard.text);
                CloseKeyboard();
            }
            else
            {
                // While the keyboard is open, its text is mirrored into the field every frame.
                SetTextField(mKeyboard.text);
            }
        }

        protected virtual int GetTextFieldAlign()
        {
            // Called from the base constructor through AddChildren, so an override runs before the
            // subclass constructor body and cannot rely on subclass fields.
            return TextFieldAlign.CENTER;
        }

        /// <summary>
        /// Empty hook that subclasses can override; it is called on every focus loss.
        /// </summary>
        protected virtual void OnFocusOut()
        {

        }

        // ======================================================================================
        // private

        private void AddChildren()
        {
            TextFormat textFormat = null;
            textFormat = ReversidText.CreateFormat(
                 ReversidText.FONT_GOTHIC,
                 ReversidText.COLOR_BROWN_DARK,
                 mFontSize,
                 GetTextFieldAlign(),
                 mMultiline,
                 1.2f);
            mInput_txt = ReversidText.CreateField(textFormat);
            // The field is inset 15 on each side: an asset 400 wide gives a field 370 wide at x
            // 15.
            mInput_txt.width = width - 30;
            mInput_txt.height = height;
            mInput_txt.type = TextFieldType.INPUT;
            mInput_txt.maxChars = mMaxChars;
            mInput_txt.x = 15;
            // Default vertical position; several subclasses move it in their constructors.
            mInput_txt.y = 28;
            // A direct assignment, so this initial empty text is not filtered and raises no change
            // event.
            mInput_txt.text = string.Empty;
            addChild(mInput_txt);
        }

        private void AddEvents()
        {
            // Only focus-in is listened to permanently; the focus-out listener is added per focus
            // in OnFocusIn.
            mInput_txt.addEventListener(FocusEvent.FOCUS_IN, OnFocusIn);
            addEventListener(MouseEvent.CLICK, OnMouseClick);
            // Turns on IME composition through Unity's static Input setting, which applies to all
            // input and not just this field.
            UnityEngine.Input.imeCompositionMode = UnityEngine.IMECompositionMode.On;

            // エディタではキーボードは使えないので常にキーボードは動作中であるものとしてチェックする
            addEventListener(CEvent.ENTER_FRAME, OnChangedInTouchDevice);
        }

        private void OpenKeyboard()
        {
            // Opens with the current text and mKeyboardType, so a keyboard type set by a subclass
            // constructor takes effect.
            mKeyboard = UnityEngine.TouchScreenKeyboard.Open(mInput_txt.text, mKeyboardType);
            var e = new InputTextFocusEventArg(true);
            InputTextFocusEvent(this, e);
            // TouchScreenKeyboardはエディタで全角入力ができないので、実行中の確定するまでは編集中のテキストを
            // 設定して表示を合わせることにしている
            SetKeyboardText(Text);
        }

        // ======================================================================================
        // イベントハンドラ

        private void OnMouseClick(CEvent e)
        {
            // Focuses the field, then cancels the click event.
            FocusInputText();
            e.cancel();
        }

        private void OnFocusIn(CEvent e)
        {
            OpenKeyboard();

            // The focus-out listener lives only while the field is focused and is removed in
            // OnFocusOut, so each focus is paired with one focus-out.
            mInput_txt.addEventListener(FocusEvent.FOCUS_OUT, OnFocusOut);
            if (mButton != null)
            {
                // The overlay button is disabled while editing so it cannot take clicks meant for
                // the field.
                mButton.Enabled = false;
            }
        }

        private void OnFocusOut(CEvent e)
        {
            // Runs the subclass hook before the listener is removed and the button is enabled
            // again.
            OnFocusOut();

            mInput_txt.removeEventListener(FocusEvent.FOCUS_OUT, OnFocusOut);
            if (mButton != null)
            {
                mButton.Enabled = true;
            }
        }

        private void FocusInputText()
        {
            // Requires the view to be on a stage, because stage is used without a null check.
            stage.focus = mInput_txt;
        }
    }
}
