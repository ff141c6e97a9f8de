/*
 * Builds the header strip of a collection list: a count label on the left and a row of icon
 * buttons packed against the right edge of a 1024-wide layout. Buttons are first registered by
 * name and then updated, and each update re-measures the button's hit area and re-runs the
 * right-to-left alignment, so the order of registration decides position. Layout scales the whole
 * header by LayoutUtils.SCALE_X, and Destroy tears down the label and buttons before the base
 * class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /**
     * コレクション リスト ヘッダ.
     */
    public class BoxHeader : AppDisplayObjectContainer
    {
        /// <summary>
        /// Unscaled header height in asset units; HeightExludeShadow multiplies it by the current
        /// scaleX.
        /// </summary>
        public const float PSD_HEIGHT = 78f;
        private const string FILTER_BUTTON = "Filter";
        private const string SORT_BUTTON = "Sort";
        private const string ASSIST_BUTTON = "Assist";

        private BitmapFontDisplay mLeftText;
        /// <summary>
        /// Insertion order of button names; AlignRightButtons walks it backwards, so the first
        /// button added ends up leftmost.
        /// </summary>
        private List<string> mRightButtonNames = new List<string>();
        private Dictionary<string, CardBoxHeaderIconButton> mRightButtons = new Dictionary<string, CardBoxHeaderIconButton>();


        //---------------------------------------------
        // コンストラクタ
        //---------------------------------------------
        public BoxHeader()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BoxHeader");
            AddAsset(mc);

            Layout();
        }

        //---------------------------------------------
        // 公開メソッド
        //---------------------------------------------
        public override void Destroy()
        {
            RemoveLeftLabel();
            RemoveRightButtons();
            base.Destroy();
        }

        //===============================================
        public float HeightExludeShadow
        {
            // Example: with scaleX 0.75 this returns 78 * 0.75 = 58.5.
            get { return PSD_HEIGHT * scaleX; }
        }

        public void UpdateLeftLabel(int num, int maxNum)
        {
            // Creates the label on first use, so this call alone makes the count appear; for
            // example (12, 50) shows "12/50".
            AddLeftText();
            mLeftText.String = num + "/" + maxNum;
        }

        //===============================================
        public void AddFilterButton(Action callback)
        {
            AddRightButton(FILTER_BUTTON, callback);
            // Sets the initial caption unhighlighted, which also sizes the hit area and re-aligns
            // the row.
            UpdateRightButton(FILTER_BUTTON, "過濾", false);
        }

        public void UpdateFilterButton(bool filtered)
        {
            // Null text keeps the current caption and only toggles the highlight.
            UpdateRightButton(FILTER_BUTTON, null, filtered);
        }

        public void AddSortButton(Action callback)
        {
            // Unlike filter and assist, no caption is set and no alignment runs here, so the
            // button stays at its initial x until UpdateSortButton is called.
            AddRightButton(SORT_BUTTON, callback);
        }

        public void UpdateSortButton(string sortLabel)
        {
            UpdateRightButton(SORT_BUTTON, sortLabel, false);
        }

        public void AddAssistButton(Action callback)
        {
            AddRightButton(ASSIST_BUTTON, callback);
            UpdateRightButton(ASSIST_BUTTON, "編組協助", false);
        }

        public void UpdateAssistButton(bool assisted)
        {
            UpdateRightButton(ASSIST_BUTTON, null, assisted);
        }

        //---------------------------------------------
        // 内部メソッド
        //---------------------------------------------
        protected override void Layout()
        {
            base.Layout();
            Scale(this, LayoutUtils.SCALE_X);
        }

        //===============================================
        private void AddLeftText()
        {
            if (mLeftText == null)
            {
                mLeftText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BEIGE100, Align.LEFT);
                mAsset_mc.addChild(mLeftText);
                mLeftText.x = 92;
                mLeftText.y = 25;
                mLeftText.Size = 36;
            }
        }

        private void RemoveLeftLabel()
        {
            if (mLeftText != null)
            {
                mLeftText.Destroy();
                removeChild(mLeftText);
                mLeftText = null;
            }
        }

        //===============================================
        private void AddRightButton(string btnName, Action callback)
        {
            // Adding the same name twice does nothing, and the second callback is dropped.
            if (mRightButtonNames.Contains(btnName))
            {
                return;
            }

            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BoxHeaderButton");
            // The icon clip is looked up by name prefix, for example "Icon_Filter", and is added
            // under the name icon_mc.
            var icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "Icon_" + btnName);
            icon_mc.name = "icon_mc";
            mc.addChild(icon_mc);

            // Wraps the callback so that a null callback is allowed and the button argument is
            // ignored.
            var btn = new CardBoxHeaderIconButton(mc, (_btn) => { callback?.Invoke(); });

            mAsset_mc.addChild(btn);
            btn.y = 17;

            mRightButtonNames.Add(btnName);
            mRightButtons[btnName] = btn;
        }

        private void UpdateRightButton(string btnName, string btnText, bool isHighlight)
        {
            // Does nothing for a name that was never added, so an Update call made before the
            // matching Add is ignored.
            if (mRightButtons.TryGetValue(btnName, out var btn))
            {
                btn.Text = btnText ?? btn.Text;
                var hitarea_mc = AsMovieClip(btn.Asset, "hitarea_mc");
                // Keeps the clickable area in step with the width the new caption produced, before
                // the buttons are re-laid.
                hitarea_mc.width = btn.ButtonWidth;
                btn.Highlight(isHighlight);

                AlignRightButtons();
            }
        }

        private void AlignRightButtons()
        {
            // Buttons are packed leftward from x 1024 with 20 units of spacing each. Example:
            // Filter (100 wide) is added, then Sort (150 wide); Sort goes to 1024 - 170 = 854 and
            // Filter to 854 - 120 = 734.
            float toX = 1024f;
            for (int i = mRightButtonNames.Count - 1; i >= 0; i--)
            {
                var btn = mRightButtons[mRightButtonNames[i]];
                toX -= btn.ButtonWidth + 20;
                btn.x = toX;
            }
        }

        private void RemoveRightButtons()
        {
            foreach (var btn in mRightButtons.Values)
            {
                btn.Destroy();
                removeChild(btn);
            }
            // Both collections are cleared together so names and buttons stay in step for any
            // later Add.
            mRightButtonNames.Clear();
            mRightButtons.Clear();
        }
    }
}
