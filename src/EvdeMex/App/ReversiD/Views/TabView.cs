/*
 * Builds a row of TabButtons from a clip's tab_1_btn, tab_2_btn and so on, and keeps one of them
 * selected. A tab click first passes its index to the owner's callback. Update then selects that
 * tab, deselects the rest and moves base_mc to the matching frame. Per-index methods forward
 * badge, new-icon and text changes to the matching button. DeactiveAt hides a tab and closes the
 * gap it leaves.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
    public class TabView : AppDisplayObjectContainer
    {
        public const float PSD_HEIGHT = 124f;

        protected Action<TabView, int> mCallback;
        protected List<TabButton> mTabButtons;
        protected MovieClip mBase_mc;

        private float mShadowHeight = 25f;

        public TabView(MovieClip asset, int total, Action<TabView, int> callback) : base(asset)
        {
            // Stops the clip's animation before its child clips are looked up.
            asset.stopAll();

            this.NumberOfTab = total;
            mCallback = callback;

            mBase_mc = AsMovieClip(this.mAsset_mc, "base_mc");

            InitButtons();
        }

        public float BaseHeight
        {
            get
            {
                // Subtracts the scaled shadow; a height of 149 with shadow 25 at scaleY 1 gives
                // 124, matching PSD_HEIGHT.
                return height - mShadowHeight * scaleY;
            }
        }

        public int NumberOfTab { get; protected set; }

        public int SelectedIndex { get; protected set; }

        public override void Destroy()
        {
            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.Destroy();
            }

            base.Destroy();
        }

        public void Update(int index)
        {
            this.SelectedIndex = index;

            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.Select(tab.Index == this.SelectedIndex);
            }

            if (this.mBase_mc != null)
            {
                // Clip frames are 1-based, so index 0 shows frame 1.
                this.mBase_mc.gotoAndStop(index + 1);
            }
        }

        public void DeactiveAt(int index)
        {
            var button = mTabButtons[index];

            // With scaleX at zero the tab adds no width in the layout loop below.
            button.scaleX = 0f;
            button.visible = false;

            // Re-lays every tab from the first tab's x. With 100-wide tabs at 0, 100 and 200,
            // hiding index 1 moves tab 2 to x 100.
            var nextX = mTabButtons[0].x;

            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.x = nextX;
                nextX += tab.width;
            }
        }

        /// <summary>
        /// The index must be within the tab count; unlike UpdateTextAt there is no bounds check
        /// here.
        /// </summary>
        public void UpdateBadgeNumberAt(int index, int count)
        {
            var tab = mTabButtons[index];
            tab.UpdateBadge(count);
        }

        public int GetBadgeNumberAt(int index)
        {
            var tab = mTabButtons[index];
            return tab.GetBadgeCount();
        }

        public void UpdateNewAt(int index, bool isNew)
        {
            var tab = mTabButtons[index];
            tab.UpdateNew(isNew);
        }

        public void SetNewIconY(float y)
        {
            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.SetNewIconY(y);
            }
        }

        public void UpdateBaseLayerToTop()
        {
            // base_mc is re-added so it is drawn above the tabs. Its mouse input is off so it does
            // not block clicks.
            var movie_mc = AsMovieClip(this.mAsset_mc, "base_mc");
            movie_mc.mouseEnabled = false;
            this.mAsset_mc.removeChild(movie_mc);
            this.mAsset_mc.addChild(movie_mc);
        }

        public void SetShadowHeight(float value)
        {
            mShadowHeight = value;
        }

        public void AddTabText()
        {
            if (mTabButtons == null) return;

            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.AddText();
            }
        }

        public void AddTabCurrentStatusValueText(NumberStyle numberStyle)
        {
            if (mTabButtons == null) return;

            for (int i = 0, l = this.mTabButtons.Count; i < l; i++)
            {
                var tab = mTabButtons[i];
                tab.AddCurrentStatusValueText(numberStyle);
            }
        }

        public void UpdateTextAt(int index, string value)
        {
            if (mTabButtons == null) return;
            // Indexes past the last tab are ignored.
            if (mTabButtons.Count <= index) return;

            mTabButtons[index].SetText(value);
        }

        public void UpdateCurrentStatusValueTextAt(int index, int value1, int value2)
        {
            if (mTabButtons == null) return;
            if (mTabButtons.Count <= index) return;

            mTabButtons[index].SetCurrentStatusValueText(value1, value2);
        }

        protected void InitButtons()
        {
            this.mTabButtons = new List<TabButton>();

            for (var i = 0; i < this.NumberOfTab; i++)
            {
                // Child clip names are 1-based while button indexes start at 0.
                var target_mc = AsMovieClip(this.mAsset_mc, "tab_" + (i + 1) + "_btn");

                var btn = CreateTabButton(i, target_mc);
                this.mAsset_mc.addChild(btn);
                this.mTabButtons.Add(btn);
            }
        }

        protected TabButton CreateTabButton(int index, MovieClip target_mc)
        {
            // The owner's callback runs before Update, so during it SelectedIndex still holds the
            // previous tab.
            var button = new TabButton(index, target_mc, (sender, i) =>
            {
                this.mCallback(this, i);
                Update(index);
            });
            return button;
        }
    }
}
