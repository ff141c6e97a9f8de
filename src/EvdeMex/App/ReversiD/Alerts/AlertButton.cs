/*
 * Builds one tappable alert button from a SWF asset chosen by style, or from a caller-supplied
 * clip, and overlays two stacked text labels (a black shadow and a lighter label) sized by style
 * and label length. Taps go through the UIShiftDownButton to the caller's callback with the
 * button's Index. AlertButtonInfo carries the index, style and label used to describe a button,
 * plus a Target slot for the created AlertButton.
 */
using System;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AlertButton : AppDisplayObjectContainer
    {
        public static readonly Color LABEL_COLOR = new Color(197f / 255f, 181f / 255f, 147f / 255f, 255f / 255f);

        /// <summary>
        /// The order matters: a customAsset is added before AddChildren so AddBase skips loading
        /// the style's default clip, and mStyle and LabelName must be set before AddChildren
        /// because AddBase and AddLabel read them.
        /// </summary>
        public AlertButton(int index, string labelName, Action<AlertButton, int> callback, AlertButtonStyle style, MovieClip customAsset = null)
        {
            Index = index;
            if (null != customAsset)
            {
                AddAsset(customAsset);
            }
            LabelName = labelName;
            mCallback = callback;
            mStyle = style;
            AddChildren();
            Layout();

            // Only a button whose Index is 2000 gets this SeClickEnabled value; the others keep
            // whatever UIShiftDownButton sets by default.
            if (2000 == this.Index)
            {
                Button.SeClickEnabled = "sfx_sys004";
            }
        }

        public override void Destroy()
        {
            // The callback is cleared first, so the tap handler's null check stops any callback
            // once teardown has begun.
            mCallback = null;
            Button.Destroy();
            Button = null;
            if (null != mLabel_mc)
            {
                mLabel_mc.Destroy();
                mLabel_mc = null;
            }
            if (null != mShadow_mc)
            {
                mShadow_mc.Destroy();
                mShadow_mc = null;
            }
            base.Destroy();
        }

        public int Index { get; private set; }
        public EvdeMex.App.ReversiD.UIControls.UIShiftDownButton Button{ get; private set; }
        public string LabelName { get; private set; }
        /// <summary>
        /// Reads false and ignores writes once Destroy has nulled Button, so callers may touch it
        /// after teardown.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (null == Button)
                {
                    return false;
                }
                return Button.Enabled;
            }
            set
            {
                if (null == Button)
                {
                    return;
                }
                Button.Enabled = value;
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            AddBase();
            AddLabel();
            // The handler reports this button and its Index rather than the sender, so one
            // callback can serve several buttons and tell them apart by index.
            Button = new EvdeMex.App.ReversiD.UIControls.UIShiftDownButton(this, (sender) =>
            {
                if (null != mCallback)
                {
                    mCallback(this, Index);
                }
            }, null);
        }

        private void AddBase()
        {
            if (null == mAsset_mc)
            {
                // The linkage name is the style's enum name appended to "AlertButton_", so each
                // AlertButtonStyle needs a matching clip in the embedded alert SWF.
                var asset_mc = EvdeMex.App.ReversiD.Assets.LinkageSWF.CreateMovieClip(EvdeMex.App.ReversiD.Assets.LinkageSWF.EMBED_ALERT, "AlertButton_" + mStyle.ToString());
                asset_mc.stop();
                AddAsset(asset_mc);
            }
        }

        private void AddLabel()
        {
            // Both labels span the full asset width and rely on the label format's centre
            // alignment, so x stays 0.
            var width = mAsset_mc.width;
            var y = 32f;
            var shadowY = 37f;

            int fontSize = 44;
            // The brown styles use a larger font and lower labels; for example, "OK" (length 2)
            // gets size 56, while a 10-character label drops to 50 to fit.
            switch (mStyle)
            {
                case AlertButtonStyle.DARK_BROWN_1:
                case AlertButtonStyle.LIGHT_BROWN_1:
                    fontSize = LabelName.Length < 8 ? 56 : 50;
                    y = 44f;
                    shadowY = 52f;
                    break;
                default:
                    break;
            }
            // The shadow is added before the label so it sits underneath, offset 5 pixels lower
            // (or 8 for the brown styles) to show as a drop shadow.
            mShadow_mc = new AlertButtonLabel(width, Color.black, fontSize);
            mAsset_mc.addChild(mShadow_mc);
            mShadow_mc.x = 0f;
            mShadow_mc.y = shadowY;
            mShadow_mc.Text = LabelName;

            mLabel_mc = new AlertButtonLabel(width, EvdeMex.App.ReversiD.Common.Views.ReversidText.COLOR_BROWN_ULTRA_LIGHT, fontSize);
            mAsset_mc.addChild(mLabel_mc);
            mLabel_mc.x = 0f;
            mLabel_mc.y = y;
            mLabel_mc.Text = LabelName;
        }

        private Action<AlertButton, int> mCallback;
        private AlertButtonStyle mStyle;
        private AlertButtonLabel mLabel_mc;
        private AlertButtonLabel mShadow_mc;
    }

    public class AlertButtonInfo
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="index">一意の番号</param>
        /// <param name="style">スタイル</param>
        /// <param name="label">ラベル</param>
        public AlertButtonInfo(int index, AlertButtonStyle style, string label)
        {
            Index = index;
            Style = style;
            Label = label;
        }
        public int Index;
        public AlertButtonStyle Style;
        public string Label;
        /// <summary>
        /// The constructor does not set Target, so it stays null until something assigns it.
        /// </summary>
        public AlertButton Target;
    }
}
