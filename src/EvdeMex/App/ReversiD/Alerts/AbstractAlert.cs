/*
 * Base for modal alert panels that stack above one another. The constructor builds a dimmed
 * background, a container and a body from the subclass's CreateBody, with a paper backing and a
 * footer for buttons. Subclasses add a title, a message and buttons, then call Layout, which fits
 * the paper to the body and centres it on the stage. ShowAt hides the alerts already in the shared
 * stack, pushes this one, fades it in and registers for the back key. A button, the back key or
 * Select sets SelectedIndex and goes through Close, which runs the callback and then Destroy;
 * Destroy pops the stack and shows the alert beneath.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.tweener;
using pumpkin.utils;
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;
using EvdeMex.App.ReversiD.UIControls;
using System.Linq;

namespace EvdeMex.App.ReversiD.Alerts
{
    public abstract class AbstractAlert : AppDisplayObjectContainer, IAlert, IHardKeyBackable
    {
        /// <summary>
        /// Index values written to SelectedIndex by each kind of button. The IsSelect properties
        /// compare against these, so a custom button index should not reuse one of them.
        /// </summary>
        public const int CLOSE_INDEX = -9999;
        public const int POSITIVE_INDEX = 1000;
        public const int NEGATIVE_INDEX = 2000;
        public const int LAW_BUTTON_INDEX = 999;
        public const string CLOSE_LABEL = "關閉";
        public const string POSITIVE_LABEL = "是";
        public const string NEGATIVE_LABEL = "否";

        /// <summary>
        /// Sound event played shortly after the alert appears. ShowAt overwrites it with its se
        /// argument.
        /// </summary>
        protected string mSeType = "sfx_sys005";

        /// <summary>
        /// Raised with true each time an alert is shown, including when a lower alert is shown
        /// again after the top one is destroyed. Raised with false on Destroy. It starts with an
        /// empty handler so it can be invoked without a null check.
        /// </summary>
        public static event EventHandler<AlertEventArgs> AlertEvent = (s, a) => { };

        /// <summary>
        /// Shared by all alerts. The top entry is the visible one, and the rest stay hidden beneath
        /// it.
        /// </summary>
        protected static Stack<IAlert> mStack = new Stack<IAlert>();



        protected DisplayObjectContainer mTarget_mc;
        protected DisplayObjectContainer mContainer_mc;



        protected MovieClip mBody_mc;
        protected AlertPaper mPaper_mc;
        protected BackgroundView mBg_mc;

        protected Action<IAlert, int> mSelectedCallback;

        protected AlertTitle mTitle_mc;
        protected AlertMessage mMessage_mc;
        protected DisplayObjectContainer mFooter_mc;
        protected MovieClip mHLine_1_mc;
        protected MovieClip mHLine_2_mc;


        protected List<AlertButton> mButtons = new List<AlertButton>();

        /// <summary>
        /// Tween target for Show: it fades the container from alpha 0 to 1 and slides it from y 40
        /// to 0 over 0.2 s, after a 0.02 s delay.
        /// </summary>
        private static readonly GenericCollection SHOW_TWEEN_PARAMS = new GenericCollection
        {
            {"alpha", 1f},
            {"y", 0}, {"delay", 0.02f}, {"time", 0.2f}, {"transition", "easeInOutExpo"}
        };

        /// <summary>
        /// キーボードを表示していないときのパネルのY座標
        /// </summary>
        protected float mKeyboardCloseY;

        /// <summary>
        /// キーボードを表示しているときのパネルのY座標。表示するキーボード必要な量だけ上に上ります。
        /// </summary>
        protected float mKeyboardOpenY;

        #region IAlert Methods

        public AbstractAlert()
        {
            AddChildren();
        }

        public AbstractAlert(Action<IAlert, int> selectedCallback)
        {
            mSelectedCallback = selectedCallback;
            AddChildren();
        }
        private bool mDestroy;

        /// <summary>
        /// A second call returns at once, so teardown never runs twice when several paths close the
        /// alert.
        /// </summary>
        public override void Destroy()
        {
            if (mDestroy) return;
            mDestroy = true;
            if (HardKeyInputService.Instance != null)
            {
                HardKeyInputService.Instance.UnregisterOneShot(this);
            }

            // Cleared early so the callback, which Close runs before Destroy, cannot fire again.
            mSelectedCallback = null;

            RemoveMessage();
            RemoveTitle();

            mButtons.ForEach(btn => { btn.Destroy(); });
            mButtons = null;

            if (mTarget_mc != null)
            {
                mTarget_mc.removeChild(this);
                mTarget_mc = null;
            }

            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                mBg_mc = null;
            }

            // Pops the top entry, which is this alert when it was the last one shown.
            if (mStack.Count > 0)
            {
                mStack.Pop();
            }

            // Enumeration of a Stack starts at the top, so First() is the alert pushed just before
            // this one. That alert is made visible again and replays its show tween and sound.
            if (mStack.Count > 0)
            {
                var previous = mStack.First();
                (previous as AbstractAlert).Show();
            }

            AlertEvent(this, new AlertEventArgs(false));
            base.Destroy();
        }

        public virtual void ShowAt(DisplayObjectContainer target_mc, string se = "sfx_sys005")
        {
            // Hides every alert already open so only the new one is drawn. Their HardKeyBackable
            // then reads false.
            foreach (AbstractAlert alert in mStack)
            {
                alert.visible = false;
            }
            mStack.Push(this);

            mTarget_mc = target_mc;
            mTarget_mc.addChild(this);

            mSeType = se;
            Show();

            if (HardKeyInputService.Instance != null)
            {
                HardKeyInputService.Instance.RegisterOneShot(this);
            }

            // Cancels pending UIButton callbacks so a tap in progress under the new alert does not
            // fire.
            UIButtonCallback.CancelAll();
        }

        public void Hide()
        {
            Destroy();
        }

        #region Public Properties

        /// <summary>
        /// Returns 70% of the paper width. For example, paper 600 wide gives 420, and InnerLeft
        /// gives (600 − 420) × 0.5 = 90, which centres the content.
        /// </summary>
        public float InnerWidth
        {
            get { return mPaper_mc.width * 0.7f; }
        }

        public float InnerLeft
        {
            get { return (mPaper_mc.width - InnerWidth) * 0.5f; }
        }

        /// <summary>
        /// Defaults to 0 until a button, the back key or Select sets it, so a callback run by any
        /// other path receives 0.
        /// </summary>
        public int SelectedIndex { get; protected set; }

        public bool IsSelectClose
        {
            get { return SelectedIndex == CLOSE_INDEX; }
        }

        public bool IsSelectPositive
        {
            get { return SelectedIndex == POSITIVE_INDEX; }
        }

        public bool IsSelectNegative
        {
            get { return SelectedIndex == NEGATIVE_INDEX; }
        }

        public bool IsSelectLaw
        {
            get { return SelectedIndex == LAW_BUTTON_INDEX; }
        }

        #endregion

        #endregion

        #region Protected / Private Methods

        /// <summary>
        /// Called from the base constructor, before a subclass's own constructor body runs, so it
        /// must not rely on fields that body sets.
        /// </summary>
        protected abstract MovieClip CreateBody();




        public MovieClip Linkage(string name)
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, name);
        }

        #endregion

        #region IHardKeyBackable

        private bool mHardKeyBackable = true;
        public bool HardKeyBackable
        {
            get
            {
                // Hidden alerts lower in the stack do not react to the back key.
                return mHardKeyBackable && visible;
            }

            set
            {
                mHardKeyBackable = value;
            }
        }

        /// <summary>
        /// Treated the same as pressing the close button, so the callback receives CLOSE_INDEX.
        /// </summary>
        public virtual void OnTapHardKeyBackButton()
        {
            if (HardKeyBackable)
            {
                SelectedIndex = CLOSE_INDEX;
                Close();
            }
        }
        #endregion

        protected override void Layout()
        {
            base.Layout();


            AlignAssets();

            // The paper is reset and the body unscaled before measuring, so the height is taken at
            // scale 1 and the paper is stretched to it. Only after that is the body scaled to the
            // stage and centred.
            mPaper_mc.Reset();
            Scale(mBody_mc, 1);
            mPaper_mc.AdjustHeight(mBody_mc.height);

            if (mBody_mc != null)
            {
                LayoutUtils.ScaleToStageScale(mBody_mc);
                mBody_mc.x = (LayoutUtils.STAGE_W - mBody_mc.width) * 0.5f;
                mBody_mc.y = (LayoutUtils.STAGE_H - mBody_mc.height) * 0.5f;
            }

            // Stored so SetUpInputField can move the body back here when the keyboard closes.
            mKeyboardCloseY = mBody_mc.y;   // キーボード非表示時の座標をメンバに入れておく。
        }

        protected virtual void AddChildren()
        {
            // The order of these steps sets the drawing order: the background at the bottom, then
            // the container holding the body. The paper goes to index 0 of the body so it sits
            // behind the title, message and footer.
            AddAsset();

            mBg_mc = new BackgroundView(alpha: 0.8f);
            mAsset_mc.addChild(mBg_mc);

            mContainer_mc = new DisplayObjectContainer();
            mAsset_mc.addChild(mContainer_mc);

            mBody_mc = CreateBody();
            mPaper_mc = new AlertPaper(AsMovieClip(mBody_mc, "paper_mc"));
            mBody_mc.addChildAt(mPaper_mc, 0);
            mContainer_mc.addChild(mBody_mc);
            mFooter_mc = new DisplayObjectContainer();
            mBody_mc.addChild(mFooter_mc);
        }

        protected void InitLines()
        {
            mHLine_1_mc = AsMovieClip(mBody_mc, "hLine_1_mc");
            mHLine_2_mc = AsMovieClip(mBody_mc, "hLine_2_mc");
        }

        /// <summary>
        /// A null title means no title is added. If a title already exists, it is returned as is
        /// and the new text is ignored.
        /// </summary>
        protected AlertTitle AddTitle(string title, int titleSize = 53)
        {
            if (title == null) return null;
            if (mTitle_mc != null) return mTitle_mc;

            mTitle_mc = new AlertTitle(InnerWidth, title, titleSize);
            mBody_mc.addChild(mTitle_mc);
            mTitle_mc.x = InnerLeft;
            mTitle_mc.y = 160f;

            return mTitle_mc;
        }

        protected AlertMessage AddMessage(string message, float textWidth = 305f)
        {
            // Replaces any earlier message. The textWidth argument is used as the message's y.
            RemoveMessage();

            mMessage_mc = new AlertMessage(InnerWidth, message);
            mBody_mc.addChild(mMessage_mc);
            mMessage_mc.y = textWidth;
            mMessage_mc.x = InnerLeft;

            return mMessage_mc;
        }

        protected AlertButton AddCloseButton(AlertButtonStyle style, MovieClip asset = null, bool center = false, string label = CLOSE_LABEL)
        {
            // A null label falls back to CLOSE_LABEL. Centring uses the body width, not
            // InnerWidth.
            var button = AddAlertButton(CLOSE_INDEX, label ?? CLOSE_LABEL, style, asset);
            if (center)
            {
                button.x = (mBody_mc.width - button.width) * 0.5f;
            }
            mFooter_mc.addChild(button);
            return button;
        }

        protected AlertButton AddAlertButton(int index, string label, AlertButtonStyle style, MovieClip asset = null)
        {
            var button = new AlertButton(index, label, OnSelect, style: style, customAsset: asset);
            mButtons.Add(button);
            mFooter_mc.addChild(button);
            return button;
        }

        /// <summary>
        /// Takes the same path as a button tap, for subclasses that choose an index themselves.
        /// </summary>
        protected void Select(int index)
        {
            SelectedIndex = index;
            Close();
        }

        protected void Close()
        {
            // The callback runs before Destroy, so it can still read SelectedIndex and the alert's
            // other state.
            if (mSelectedCallback != null)
            {
                mSelectedCallback(this, SelectedIndex);
            }

            Destroy();
        }

        protected void AlignTitleLine()
        {
            if (mTitle_mc != null)
            {
                mHLine_1_mc.y = mTitle_mc.y + mTitle_mc.height + 30;
            }
            else
            {
                mHLine_1_mc.y = 170;
            }
        }

        protected void AlignMessageAndLines(float messageMarginTop = 65, float messageMarginBottom = 50)
        {
            // Needs the message and both lines; if any is missing, nothing moves.
            if (mMessage_mc == null || mHLine_1_mc == null || mHLine_2_mc == null) return;

            mMessage_mc.y = mHLine_1_mc.y + messageMarginTop;
            // The second line goes below the message's text height plus the bottom margin, so a
            // longer message pushes it and the footer down.
            mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + messageMarginBottom;
        }

        protected void AlignFooter(DisplayObject target)
        {
            mFooter_mc.y = target.y + 60;
        }

        protected void AlignForDefaultAlert(float messageMarginTop = 65, float messageMarginBottom = 50)
        {
            AlignTitleLine();
            AlignMessageAndLines(messageMarginTop, messageMarginBottom);
            AlignFooter(mHLine_2_mc);
        }

        protected virtual void AlignAssets() { }

        protected void Add2ColumnButtons(string positiveLabel, string negativeLabel)
        {
            // The negative button goes on the left at InnerLeft and the positive one to its right
            // with a 20 gap. For example, InnerLeft 90 and a 200-wide first button put the
            // positive button at 310.
            var btn = AddAlertButton(NEGATIVE_INDEX, negativeLabel, AlertButtonStyle.LIGHT_BROWN_2);
            btn.x = InnerLeft;
            var offset = btn.width;     // ここで分割して行かないと参照できない。。
            btn = AddAlertButton(POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_2);
            btn.x = InnerLeft + offset + 20f;
        }


        protected void SetUpInputField(InputTextView input_mc, AlertButton positive_btn, int minChars, Action inputCallback = null)
        {
            // The positive button stays disabled until the text has at least minChars characters
            // and the input reports itself valid.
            positive_btn.Enabled = false;
            input_mc.InputTextChangeEvent += (sender, e) =>
            {
                positive_btn.Enabled = input_mc.Text.Length >= minChars && input_mc.Valid;
                if (inputCallback != null)
                {
                    inputCallback();
                }
            };

            input_mc.InputTextFocusEvent += (sender, e) =>
            {
                if (e.IsFocus)
                {
                    // The body moves to mKeyboardOpenY while the input is focused and back to the
                    // y saved in Layout when focus leaves.
                    mBody_mc.y = mKeyboardOpenY;
                }
                else
                {
                    mBody_mc.y = mKeyboardCloseY;
                }
            };

            // 背景のパネル（クリック領域になる）をクリックするとキーボードを閉じる
            mPaper_mc.addEventListener(MouseEvent.CLICK, e => { input_mc.CloseKeyboard(); });
        }

        #region Private Methods

        private void Show()
        {
            visible = true;

            mContainer_mc.y = 40;
            mContainer_mc.alpha = 0;

            Tweener.addTween(mContainer_mc, SHOW_TWEEN_PARAMS);

            // The sound waits 0.25 s, which is after the 0.22 s fade has finished.
            UnityUtils.StartCoroutine(PlaySE());

            AlertEvent(this, new AlertEventArgs(true));
        }

        private System.Collections.IEnumerator PlaySE()
        {
            yield return new UnityEngine.WaitForSeconds(0.25f);
            AudioManager.PlayAudioEvent(mSeType);
        }

        private void OnSelect(AlertButton button, int index)
        {
            SelectedIndex = index;
            Close();
        }

        /// <summary>
        /// Destroys and detaches the message and sets the field to null, so AddMessage and
        /// AlignMessageAndLines see no message.
        /// </summary>
        private void RemoveMessage()
        {
            if (mMessage_mc != null)
            {
                mMessage_mc.Destroy();
                mBody_mc.removeChild(mMessage_mc);
                mMessage_mc = null;
            }
        }

        private void RemoveTitle()
        {
            if (mTitle_mc != null)
            {
                mTitle_mc.Destroy();
                mBody_mc.removeChild(mTitle_mc);
                mTitle_mc = null;
            }
        }

        #endregion
    }
}
