/*
 * Concrete alert built from the AlertView linkage, in three forms: a title and message with one
 * centred close button, the same with positive and negative buttons, and a button-less form that
 * closes on a tap or after a timer. Each constructor fills the body through InitBody, adds its
 * buttons, then runs Layout, whose AlignAssets hook spaces the lines with 65 margins. The static
 * Create helpers construct and ShowAt in one call and report the choice to the callback as
 * SelectedIndex.
 */
using pumpkin.display;
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class Alert : AbstractAlert
    {
        /// <summary>
        /// Coroutine started by SetAutoTimer. It is kept so a tap can stop it after closing the
        /// alert.
        /// </summary>
        private IEnumerator mAutoTimer;


        #region Constructor

        /// <summary>
        /// Builds only the empty body through the base constructor, with no title, message, buttons
        /// or Layout.
        /// </summary>
        public Alert()
        {
        }

        public Alert(string title, string message, Action<IAlert, int> callback = null, string closeButtonLabel = CLOSE_LABEL)
            : base(selectedCallback: callback)
        {
            InitBody(title, message);
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, center: true, label: closeButtonLabel);
            Layout();
        }

        public Alert(string title, string message, string positiveLabel = POSITIVE_LABEL, string negativeLabel = NEGATIVE_LABEL, Action<IAlert, int> selectedCallback = null)
            : base(selectedCallback: selectedCallback)
        {
            InitBody(title, message);

            // Buttons are added when either label is non-empty. A null label uses the default,
            // while an empty one gives a button with no text; for example, "OK" and "" make two
            // buttons with a blank left one.
            if (positiveLabel != string.Empty || negativeLabel != string.Empty)
            {
                string positive = positiveLabel ?? POSITIVE_LABEL;
                string negative = negativeLabel ?? NEGATIVE_LABEL;
                Add2ColumnButtons(positive, negative);
            }
            Layout();

            // With both labels empty, the whole alert becomes a tap target that closes it and
            // stops the auto timer.
            if(positiveLabel == string.Empty && negativeLabel == string.Empty)
            { 
                var inside_btn = new UIButton(this, sender => { Close(); UnityUtils.StopCoroutine(mAutoTimer); });
                inside_btn.PressedColor = UnityEngine.Color.white;
            }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// 生成＆表示します。
        /// </summary>
        /// <param name="parent_mc">親DisplayObjectContainer</param>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージテキスト</param>
        /// <param name="callback">コールバック</param>
        /// <param name="closeLabel">閉じるボタンのラベルを置き換えたい場合、この引数を指定</param>
        /// <returns>インスタンス</returns>
		public static Alert Create(DisplayObjectContainer parent_mc, string title, string message, Action<IAlert, int> callback = null, string closeLabel = CLOSE_LABEL, string se = "sfx_sys005")
        {
            var r = new Alert(title: title, message: message, closeButtonLabel: closeLabel, callback: callback);
            r.ShowAt(parent_mc, se);
            return r;
        }

        /// <summary>
        /// Creates with specified message, 2-column-buttons (positive, negative)
        /// </summary>
		public static Alert Create(DisplayObjectContainer parent_mc, string title, string message, string positiveLabel, string negativeLabel = NEGATIVE_LABEL, Action<IAlert, int> callback = null, string se = "sfx_sys005")
        {
            var r = new Alert(title: title, message: message, positiveLabel: positiveLabel, negativeLabel: negativeLabel, selectedCallback: callback);
            r.ShowAt(parent_mc, se);
            return r;
        }

        public static Alert CreateAuto(DisplayObjectContainer parent_mc, string title, string message, float closeSeconds = 2f,
            Action<IAlert, int> callback = null, string se = "sfx_sys005")
        {
            // Empty labels select the button-less form, and the timer closes it after closeSeconds
            // (2 by default). Closing by timer or tap leaves SelectedIndex at 0 for the callback.
            var r = new Alert(title: title, message: message, positiveLabel: string.Empty, negativeLabel: string.Empty, selectedCallback: callback);
            r.ShowAt(parent_mc, se);

            r.SetAutoTimer(closeSeconds);
            return r;
        }

        /// <summary>
        /// True while any alert is in the shared stack.
        /// </summary>
        public static bool IsActive
        {
            get { return mStack != null && mStack.Count > 0; }
        }

        /// <summary>
        /// Empties the stack without destroying or hiding the alerts in it.
        /// </summary>
        public static void ClearAll()
        {
            if (mStack != null)
            {
                mStack.Clear();
            }
        }
        #endregion

        #region Public / Static Members

        public override void Destroy()
        {
            base.Destroy();
        }

        #endregion

        #region Inherited / Private Members

        protected override MovieClip CreateBody()
        {
            var bodyMovie = Linkage("AlertView");
            return bodyMovie.getChildByName<MovieClip>("body_mc");
        }
        
        protected override void AlignAssets()
        {
            // Uses the same 65 margin above and below the message; the footer then goes 60 below
            // the second line.
            AlignForDefaultAlert(65f, 65f);
        }
        #endregion    
        
        /// <summary>
        /// Virtual so subclasses can change the content. It runs inside the constructor, before
        /// buttons are added and before Layout.
        /// </summary>
        protected virtual void InitBody(string title, string message)
        {
            InitLines();
            AddTitle(title);
            AddMessage(message);
        }

        #region AutoTimer
        internal void SetAutoTimer(float closeSeconds)
        {
            mAutoTimer = StartAutoTimer(closeSeconds);
            UnityUtils.StartCoroutine(mAutoTimer);
        }

        /// <summary>
        /// Waits closeSec seconds, then closes through Close, so the callback receives
        /// SelectedIndex as it stands.
        /// </summary>
        private IEnumerator StartAutoTimer(float closeSec)
        {
            yield return new UnityEngine.WaitForSeconds(closeSec);
            Close();
            yield return null;
        }
        #endregion


    }
}
