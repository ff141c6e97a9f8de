/*
 * Wraps one tab's clip as a button with an overlay container for a number or status value, plus an
 * optional new icon and badge. The container sits at y 0 when the tab is selected or shows the
 * highlighted or selected frame, and at y 20 otherwise. Selecting a tab disables its button, so a
 * selected tab ignores presses. Clicks report this tab and its index to the callback. Overlays are
 * created on demand, and Destroy tears them down together with the button.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.UIControls;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Views
{
    public class TabButton : AppDisplayObjectContainer
    {
        public UIButton mButton;
        protected MovieClip mContainer_mc;
        private NewIcon mNew_mc;
        private BadgeNumberView mBadge_mc;
        private BitmapFontDisplay mText_mc;
        private CurrentStatusValueView mStatusValue_mc;

        public TabButton(int index, MovieClip asset, Action<TabButton, int> callback) : base(asset)
        {
            Index = index;

            // Mouse input is off on the container so its overlays do not take clicks meant for the
            // button beneath.
            mContainer_mc = new MovieClip();
            mContainer_mc.mouseEnabled = false;
            base.addChild(mContainer_mc);

            this.mButton = new UIButton(this.mAsset_mc,
                (sender) => { callback(this, index); },
                (sender, frame) =>
                {
                    // Moves the container whenever the button changes frame, so a highlighted tab
                    // rises like a selected one.
                    var newSelected = frame == ButtonStateFrame.HIGHLIGHTED || frame == ButtonStateFrame.SELECTED;
                    this.UpdatePosition(newSelected);
                });

            mButton.DisabledColor = Color.white;
            mButton.PressedColor = Color.white;
            mButton.EnabledFrame = true;

            // Starts unselected, with the button enabled and the container at y 20.
            Select(false);
        }

        public override void Destroy()
        {
            this.mButton.Destroy();
            RemoveNew();
            RemoveBadge();
            RemoveText();
            base.Destroy();
        }

        public int Index { get; protected set; }

        public void Select(bool isSelect)
        {
            this.mButton.Enabled = !isSelect;
            this.UpdatePosition(isSelect);
        }

        public void UpdateNew(bool isNew)
        {
            if (isNew)
                AddNew();
            else
                RemoveNew();
        }

        public void UpdateBadge(int count)
        {
            AddBadge();
            mBadge_mc.Update(count);
            // Re-centres the badge after its width may change; a 30-wide badge sits at x 25.
            mBadge_mc.x = mBadge_mc.width * 0.5f + 10f;
        }

        public int GetBadgeCount()
        {
            // Returns -1 when no badge has been added, so callers can tell that apart from a count
            // of zero.
            return this.mBadge_mc == null ? -1 : mBadge_mc.GetCount();
        }

        public void SetNewIconY(float y)
        {
            if (this.mNew_mc != null)
                this.mNew_mc.y = y;
        }

        /// <summary>
        /// Does nothing until AddText has created the display.
        /// </summary>
        public void SetText(string value)
        {
            if (this.mText_mc == null)
                return;

            mText_mc.String = value;
        }

        public void SetCurrentStatusValueText(int currentValue, int maxValue)
        {
            // AddCurrentStatusValueText must be called first, since mStatusValue_mc is otherwise
            // null.
            mStatusValue_mc.Update(currentValue, maxValue);
        }

        public void AddText()
        {
            mText_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
            mText_mc.x = 483f;
            mText_mc.y = 24f;
            mText_mc.Size = 44f;
            mContainer_mc.addChild(mText_mc);
        }

        public void AddCurrentStatusValueText(NumberStyle numberStyle)
        {
            mStatusValue_mc = new CurrentStatusValueView(41, Align.RIGHT, numberStyle);
            mContainer_mc.addChild(mStatusValue_mc);
            mStatusValue_mc.x = 483f;
            mStatusValue_mc.y = 25f;
        }

        private void AddNew()
        {
            if (this.mNew_mc == null)
            {
                this.mNew_mc = new NewIcon(NewIconType.TAB, true);
                // Aligns the icon 10 from the asset's right edge; a 200-wide tab with a 40-wide
                // icon puts it at x 150.
                this.mNew_mc.x = this.mAsset_mc.width - this.mNew_mc.width - 10f;
                this.mNew_mc.y = 8f;
                addChild(mNew_mc);
            }

            // The icon is reused when it already exists, so it is made visible again here.
            this.mNew_mc.visible = true;
        }

        private void RemoveNew()
        {
            if (this.mNew_mc == null) return;

            this.mNew_mc.Destroy();
            removeChild(this.mNew_mc);
            this.mNew_mc = null;
        }

        private void AddBadge()
        {
            if (this.mBadge_mc == null)
            {
                mBadge_mc = new BadgeNumberView();
                mBadge_mc.y = 15f;
                this.addChild(mBadge_mc);
            }
        }

        private void RemoveBadge()
        {
            if (this.mBadge_mc == null) return;

            this.mBadge_mc.Destroy();
            this.removeChild(mBadge_mc);
            mBadge_mc = null;
        }

        /// <summary>
        /// Both overlay fields are cleared even when they were never created, so later calls see
        /// null.
        /// </summary>
        private void RemoveText()
        {
            if (mText_mc != null)
            {
                this.mText_mc.Destroy();
            }

            if (mStatusValue_mc != null)
            {
                mStatusValue_mc.Destroy();
            }

            this.mText_mc = null;
            this.mStatusValue_mc = null;
        }

        private void UpdatePosition(bool isSelect)
        {
            this.mContainer_mc.y = isSelect ? 0 : 20;
        }
    }
}
